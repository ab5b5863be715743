/*
 * Stores one CPR session as a Realm object. It holds identity, device details, summary metrics and
 * counters, plus three child lists. Every scalar property uses the same two-way accessor: while
 * IsManaged is false it reads and writes a private backing field and raises PropertyChanged
 * itself. Once the object is managed, the same property goes to the Realm store, keyed by the
 * string nameof produces. The list properties work differently: they have no setter, and each
 * fetches its list through GetListValue on first access and caches it in its field.
 */
using System;

using Realms;

using PropertyChanged;
using System.Collections.Generic;
using CPRMeter.Models.Events;


namespace CPRMeter.Models
{
    /// <summary>
    /// Asks the linker to keep every member, since the store reaches properties by name through
    /// GetValue and SetValue rather than through direct calls.
    /// </summary>
    [PreserveAttribute(AllMembers = true)]
    public class CprSessionTable : RealmObject
    {
        /// <summary>
        /// Backing fields matter only while the object is unmanaged; once IsManaged is true the
        /// getters never read them, so a stale field value cannot leak into reads.
        /// </summary>
        private string __id;
        private string __dateTime;
        private string __deviceName;
        private string __deviceNumber;
        private string __durationTime;
        /// <summary>
        /// Integer fields start at 0, so an unmanaged instance reports 0 for these until a setter
        /// runs.
        /// </summary>
        private int __sessionType;
        private int __surfaceType;
        private string __incidentNumber;
        private string __comment;
        private string __goodRelease;
        private string __goodDepth;
        private string __meanDepth;
        private double __compressionGoodRatePercentage;
        private string __recordsAsString;
        private string __meanRate;
        private string __meanForce;
        private int __goodRate;
        private int __noOfCompressions;
        private int __sessionTime;
        private int __compressionTime;
        private int __pauseTime;
        private int __compressionFraction;
        private int __meanPause;
        /// <summary>
        /// List caches start null and are filled on the first read of the matching property.
        /// </summary>
        private IList<CompressionInactivity> __pauses;
        private IList<CompressionEventModel> __compressions;

        private string __cPRmeterSerialNumber;
        private string __firmwareVersionCPRmeter;
        private string __softwareVersionApplication;
        /// <summary>
        /// A byte field holds only 0 to 255.
        /// </summary>
        private byte __volumeNumber;
        private string __episodeFolderName;
        private int __episodeId;
        /// <summary>
        /// Holds the caller's array reference itself, not a copy, while unmanaged.
        /// </summary>
        private byte[] __summaryDataFile;
        private DateTimeOffset __summaryFileDateTime;
        /// <summary>
        /// Short fields hold only -32768 to 32767.
        /// </summary>
        private short __startTime;
        private short __stopTime;
        private byte __compressionInactivityPercent;
        private short __numCompressionTotal;
        private short __numCompressionCorrectRelease;
        private short __numCompressionAdequateDepth;
        private short __numCompressionAdequateRate;
        private short __numCompressionWithRateInfo;
        /// <summary>
        /// Explicit null is the same as the default; it marks that Records starts uncached.
        /// </summary>
        private IList<CprMeterSessionFileRecordTable> __records = null;

        
        /// <summary>
        /// Primary key: the managed branch of this setter calls SetValueUnique instead of SetValue,
        /// and it is the only setter in the class that does so. [DoNotNotify] here and below keeps
        /// the PropertyChanged weaver from injecting its own notification, so the event comes only
        /// from the explicit RaisePropertyChanged calls.
        /// </summary>
        [PrimaryKey]
        [DoNotNotify]
        public string Id
        {
            // IsManaged is checked on every read, so the same instance switches from field to
            // store as soon as it becomes managed.
            get => IsManaged ? (string)GetValue(nameof(Id)) : __id;
            set
            {
                if (!IsManaged)
                {
                    // Raised on every assignment, even when the value is unchanged, because there
                    // is no equality check.
                    __id = value; RaisePropertyChanged(nameof(Id));
                }
                else
                {
                    // Managed writes raise no event here; the setter hands the value to the store
                    // and returns.
                    SetValueUnique(nameof(Id), value);
                }
            }
        }

        /// <summary>
        /// Inside this class the simple name DateTime binds to this string property, so code here
        /// that needs the system type must write System.DateTime. The value is kept as text and is
        /// never parsed here.
        /// </summary>
        [DoNotNotify]
        public string DateTime
        {
            // nameof(DateTime) yields "DateTime", the key used in the store, so renaming the
            // property also changes the stored name.
            get => IsManaged ? (string)GetValue(nameof(DateTime)) : __dateTime;
            set
            {
                if (!IsManaged)
                { __dateTime = value; RaisePropertyChanged(nameof(DateTime)); }
                else SetValue(nameof(DateTime), value);
            }
        }

        [DoNotNotify]
        public string DeviceName
        {
            get => IsManaged ? (string)GetValue(nameof(DeviceName)) : __deviceName;
            set
            {
                if (!IsManaged)
                { __deviceName = value; RaisePropertyChanged(nameof(DeviceName)); }
                else SetValue(nameof(DeviceName), value);
            }
        }

        [DoNotNotify]
        public string DeviceNumber
        {
            // Kept as text, so no numeric check applies to the device number.
            get => IsManaged ? (string)GetValue(nameof(DeviceNumber)) : __deviceNumber;
            set
            {
                if (!IsManaged)
                { __deviceNumber = value; RaisePropertyChanged(nameof(DeviceNumber)); }
                else SetValue(nameof(DeviceNumber), value);
            }
        }

        [DoNotNotify]
        public string DurationTime
        {
            // Text duration that is independent of the integer SessionTime; nothing here keeps the
            // two consistent.
            get => IsManaged ? (string)GetValue(nameof(DurationTime)) : __durationTime;
            set
            {
                if (!IsManaged)
                { __durationTime = value; RaisePropertyChanged(nameof(DurationTime)); }
                else SetValue(nameof(DurationTime), value);
            }
        }

        [DoNotNotify]
        public int SessionType
        {
            // The cast on the store result must match the declared type. Changing a property's
            // type means changing its field, its cast and its stored schema together.
            get => IsManaged ? (int)GetValue(nameof(SessionType)) : __sessionType;
            set
            {
                if (!IsManaged)
                { __sessionType = value; RaisePropertyChanged(nameof(SessionType)); }
                else SetValue(nameof(SessionType), value);
            }
        }

        [DoNotNotify]
        public int SurfaceType
        {
            // Any int is accepted; nothing here limits the value to a known set.
            get => IsManaged ? (int)GetValue(nameof(SurfaceType)) : __surfaceType;
            set
            {
                if (!IsManaged)
                { __surfaceType = value; RaisePropertyChanged(nameof(SurfaceType)); }
                else SetValue(nameof(SurfaceType), value);
            }
        }

        [DoNotNotify]
        public string IncidentNumber
        {
            // Unmanaged string fields start null, so this returns null until assigned.
            get => IsManaged ? (string)GetValue(nameof(IncidentNumber)) : __incidentNumber;
            set
            {
                if (!IsManaged)
                { __incidentNumber = value; RaisePropertyChanged(nameof(IncidentNumber)); }
                else SetValue(nameof(IncidentNumber), value);
            }
        }

        [DoNotNotify]
        public string Comment
        {
            get => IsManaged ? (string)GetValue(nameof(Comment)) : __comment;
            set
            {
                if (!IsManaged)
                { __comment = value; RaisePropertyChanged(nameof(Comment)); }
                else SetValue(nameof(Comment), value);
            }
        }

        [DoNotNotify]
        public string GoodRelease
        {
            // Quality figures below are stored as strings, so no range or format is enforced on
            // them.
            get => IsManaged ? (string)GetValue(nameof(GoodRelease)) : __goodRelease;
            set
            {
                if (!IsManaged)
                { __goodRelease = value; RaisePropertyChanged(nameof(GoodRelease)); }
                else SetValue(nameof(GoodRelease), value);
            }
        }

        [DoNotNotify]
        public string GoodDepth
        {
            get => IsManaged ? (string)GetValue(nameof(GoodDepth)) : __goodDepth;
            set
            {
                if (!IsManaged)
                { __goodDepth = value; RaisePropertyChanged(nameof(GoodDepth)); }
                else SetValue(nameof(GoodDepth), value);
            }
        }

        [DoNotNotify]
        public string MeanDepth
        {
            get => IsManaged ? (string)GetValue(nameof(MeanDepth)) : __meanDepth;
            set
            {
                if (!IsManaged)
                { __meanDepth = value; RaisePropertyChanged(nameof(MeanDepth)); }
                else SetValue(nameof(MeanDepth), value);
            }
        }

        [DoNotNotify]
        public double CompressionGoodRatePercentage
        {
            // Stored as a double and not derived from the counters; nothing here computes it from
            // GoodRate or NoOfCompressions.
            get => IsManaged ? (double)GetValue(nameof(CompressionGoodRatePercentage)) : __compressionGoodRatePercentage;
            set
            {
                if (!IsManaged)
                { __compressionGoodRatePercentage = value; RaisePropertyChanged(nameof(CompressionGoodRatePercentage)); }
                else SetValue(nameof(CompressionGoodRatePercentage), value);
            }
        }

        [DoNotNotify]
        public string RecordsAsString
        {
            // A text form kept apart from the Records list; nothing here keeps the two in sync.
            get => IsManaged ? (string)GetValue(nameof(RecordsAsString)) : __recordsAsString;
            set
            {
                if (!IsManaged)
                { __recordsAsString = value; RaisePropertyChanged(nameof(RecordsAsString)); }
                else SetValue(nameof(RecordsAsString), value);
            }
        }

        [DoNotNotify]
        public string MeanRate
        {
            get => IsManaged ? (string)GetValue(nameof(MeanRate)) : __meanRate;
            set
            {
                if (!IsManaged)
                { __meanRate = value; RaisePropertyChanged(nameof(MeanRate)); }
                else SetValue(nameof(MeanRate), value);
            }
        }

        [DoNotNotify]
        public string MeanForce
        {
            get => IsManaged ? (string)GetValue(nameof(MeanForce)) : __meanForce;
            set
            {
                if (!IsManaged)
                { __meanForce = value; RaisePropertyChanged(nameof(MeanForce)); }
                else SetValue(nameof(MeanForce), value);
            }
        }

        [DoNotNotify]
        public int GoodRate
        {
            // Independent of CompressionGoodRatePercentage; setting one does not update the other.
            get => IsManaged ? (int)GetValue(nameof(GoodRate)) : __goodRate;
            set
            {
                if (!IsManaged)
                { __goodRate = value; RaisePropertyChanged(nameof(GoodRate)); }
                else SetValue(nameof(GoodRate), value);
            }
        }

        [DoNotNotify]
        public int NoOfCompressions
        {
            // Not tied to NumCompressionTotal or to the Compressions list count; each is set on
            // its own.
            get => IsManaged ? (int)GetValue(nameof(NoOfCompressions)) : __noOfCompressions;
            set
            {
                if (!IsManaged)
                { __noOfCompressions = value; RaisePropertyChanged(nameof(NoOfCompressions)); }
                else SetValue(nameof(NoOfCompressions), value);
            }
        }

        [DoNotNotify]
        public int SessionTime
        {
            // The timing values below are plain stored ints; none is computed from the others
            // here.
            get => IsManaged ? (int)GetValue(nameof(SessionTime)) : __sessionTime;
            set
            {
                if (!IsManaged)
                { __sessionTime = value; RaisePropertyChanged(nameof(SessionTime)); }
                else SetValue(nameof(SessionTime), value);
            }
        }

        [DoNotNotify]
        public int CompressionTime
        {
            get => IsManaged ? (int)GetValue(nameof(CompressionTime)) : __compressionTime;
            set
            {
                if (!IsManaged)
                { __compressionTime = value; RaisePropertyChanged(nameof(CompressionTime)); }
                else SetValue(nameof(CompressionTime), value);
            }
        }

        [DoNotNotify]
        public int PauseTime
        {
            get => IsManaged ? (int)GetValue(nameof(PauseTime)) : __pauseTime;
            set
            {
                if (!IsManaged)
                { __pauseTime = value; RaisePropertyChanged(nameof(PauseTime)); }
                else SetValue(nameof(PauseTime), value);
            }
        }

        [DoNotNotify]
        public int CompressionFraction
        {
            // Stored as an int, so any fraction must already be scaled to a whole number by the
            // caller.
            get => IsManaged ? (int)GetValue(nameof(CompressionFraction)) : __compressionFraction;
            set
            {
                if (!IsManaged)
                { __compressionFraction = value; RaisePropertyChanged(nameof(CompressionFraction)); }
                else SetValue(nameof(CompressionFraction), value);
            }
        }

        [DoNotNotify]
        public int MeanPause
        {
            get => IsManaged ? (int)GetValue(nameof(MeanPause)) : __meanPause;
            set
            {
                if (!IsManaged)
                { __meanPause = value; RaisePropertyChanged(nameof(MeanPause)); }
                else SetValue(nameof(MeanPause), value);
            }
        }
        
        /// <summary>
        /// The ?? assignment caches the first GetListValue result, and later reads return that same
        /// list without calling GetListValue again, unless the first call returned null. There is
        /// no setter, so callers change contents through the returned IList.
        /// </summary>
        public IList<CompressionInactivity> Pauses => __pauses ?? (__pauses = GetListValue<CompressionInactivity>(nameof(Pauses)));

        /// <summary>
        /// Same fetch-once caching as Pauses, but with its own field.
        /// </summary>
        public IList<CompressionEventModel> Compressions => __compressions ?? (__compressions = GetListValue<CompressionEventModel>(nameof(Compressions)));
        [DoNotNotify]
        public string CPRmeterSerialNumber
        {
            // Device identification values below are free text with no format check.
            get => IsManaged ? (string)GetValue(nameof(CPRmeterSerialNumber)) : __cPRmeterSerialNumber;
            set
            {
                if (!IsManaged)
                { __cPRmeterSerialNumber = value; RaisePropertyChanged(nameof(CPRmeterSerialNumber)); }
                else SetValue(nameof(CPRmeterSerialNumber), value);
            }
        }

        [DoNotNotify]
        public string FirmwareVersionCPRmeter
        {
            get => IsManaged ? (string)GetValue(nameof(FirmwareVersionCPRmeter)) : __firmwareVersionCPRmeter;
            set
            {
                if (!IsManaged)
                { __firmwareVersionCPRmeter = value; RaisePropertyChanged(nameof(FirmwareVersionCPRmeter)); }
                else SetValue(nameof(FirmwareVersionCPRmeter), value);
            }
        }

        [DoNotNotify]
        public string SoftwareVersionApplication
        {
            get => IsManaged ? (string)GetValue(nameof(SoftwareVersionApplication)) : __softwareVersionApplication;
            set
            {
                if (!IsManaged)
                { __softwareVersionApplication = value; RaisePropertyChanged(nameof(SoftwareVersionApplication)); }
                else SetValue(nameof(SoftwareVersionApplication), value);
            }
        }

        [DoNotNotify]
        public byte VolumeNumber
        {
            // Assigning an int needs an explicit cast, which wraps in unchecked code: (byte)300
            // stores 44.
            get => IsManaged ? (byte)GetValue(nameof(VolumeNumber)) : __volumeNumber;
            set
            {
                if (!IsManaged)
                { __volumeNumber = value; RaisePropertyChanged(nameof(VolumeNumber)); }
                else SetValue(nameof(VolumeNumber), value);
            }
        }

        [DoNotNotify]
        public string EpisodeFolderName
        {
            get => IsManaged ? (string)GetValue(nameof(EpisodeFolderName)) : __episodeFolderName;
            set
            {
                if (!IsManaged)
                { __episodeFolderName = value; RaisePropertyChanged(nameof(EpisodeFolderName)); }
                else SetValue(nameof(EpisodeFolderName), value);
            }
        }

        [DoNotNotify]
        public int EpisodeId
        {
            // Kept apart from EpisodeFolderName; nothing here links the id to the folder name.
            get => IsManaged ? (int)GetValue(nameof(EpisodeId)) : __episodeId;
            set
            {
                if (!IsManaged)
                { __episodeId = value; RaisePropertyChanged(nameof(EpisodeId)); }
                else SetValue(nameof(EpisodeId), value);
            }
        }

        [DoNotNotify]
        public byte[] SummaryDataFile
        {
            // While unmanaged the getter returns the stored reference, so changes the caller makes
            // to that array show through here.
            get => IsManaged ? (byte[])GetValue(nameof(SummaryDataFile)) : __summaryDataFile;
            set
            {
                if (!IsManaged)
                { __summaryDataFile = value; RaisePropertyChanged(nameof(SummaryDataFile)); }
                else SetValue(nameof(SummaryDataFile), value);
            }
        }

        [DoNotNotify]
        public DateTimeOffset SummaryFileDateTime
        {
            // An unset unmanaged value is default(DateTimeOffset), which equals
            // DateTimeOffset.MinValue.
            get => IsManaged ? (DateTimeOffset)GetValue(nameof(SummaryFileDateTime)) : __summaryFileDateTime;
            set
            {
                if (!IsManaged)
                { __summaryFileDateTime = value; RaisePropertyChanged(nameof(SummaryFileDateTime)); }
                else SetValue(nameof(SummaryFileDateTime), value);
            }
        }

        [DoNotNotify]
        public short StartTime
        {
            // A larger int must be cast to fit and wraps in unchecked code: (short)40000 stores
            // -25536.
            get => IsManaged ? (short)GetValue(nameof(StartTime)) : __startTime;
            set
            {
                if (!IsManaged)
                { __startTime = value; RaisePropertyChanged(nameof(StartTime)); }
                else SetValue(nameof(StartTime), value);
            }
        }

        [DoNotNotify]
        public short StopTime
        {
            // Nothing here checks that StopTime is at or after StartTime.
            get => IsManaged ? (short)GetValue(nameof(StopTime)) : __stopTime;
            set
            {
                if (!IsManaged)
                { __stopTime = value; RaisePropertyChanged(nameof(StopTime)); }
                else SetValue(nameof(StopTime), value);
            }
        }

        [DoNotNotify]
        public byte CompressionInactivityPercent
        {
            // A byte, so any value from 0 to 255 is accepted; nothing limits it to 100.
            get => IsManaged ? (byte)GetValue(nameof(CompressionInactivityPercent)) : __compressionInactivityPercent;
            set
            {
                if (!IsManaged)
                { __compressionInactivityPercent = value; RaisePropertyChanged(nameof(CompressionInactivityPercent)); }
                else SetValue(nameof(CompressionInactivityPercent), value);
            }
        }

        [DoNotNotify]
        public short NumCompressionTotal
        {
            // Counters below are shorts; nothing here checks that the partial counts stay at or
            // below this total.
            get => IsManaged ? (short)GetValue(nameof(NumCompressionTotal)) : __numCompressionTotal;
            set
            {
                if (!IsManaged)
                { __numCompressionTotal = value; RaisePropertyChanged(nameof(NumCompressionTotal)); }
                else SetValue(nameof(NumCompressionTotal), value);
            }
        }

        [DoNotNotify]
        public short NumCompressionCorrectRelease
        {
            // Set on its own; it is not derived from the Compressions list.
            get => IsManaged ? (short)GetValue(nameof(NumCompressionCorrectRelease)) : __numCompressionCorrectRelease;
            set
            {
                if (!IsManaged)
                { __numCompressionCorrectRelease = value; RaisePropertyChanged(nameof(NumCompressionCorrectRelease)); }
                else SetValue(nameof(NumCompressionCorrectRelease), value);
            }
        }

        [DoNotNotify]
        public short NumCompressionAdequateDepth
        {
            get => IsManaged ? (short)GetValue(nameof(NumCompressionAdequateDepth)) : __numCompressionAdequateDepth;
            set
            {
                if (!IsManaged)
                { __numCompressionAdequateDepth = value; RaisePropertyChanged(nameof(NumCompressionAdequateDepth)); }
                else SetValue(nameof(NumCompressionAdequateDepth), value);
            }
        }

        [DoNotNotify]
        public short NumCompressionAdequateRate
        {
            // Set on its own, like NumCompressionWithRateInfo below; the two are not compared
            // here.
            get => IsManaged ? (short)GetValue(nameof(NumCompressionAdequateRate)) : __numCompressionAdequateRate;
            set
            {
                if (!IsManaged)
                { __numCompressionAdequateRate = value; RaisePropertyChanged(nameof(NumCompressionAdequateRate)); }
                else SetValue(nameof(NumCompressionAdequateRate), value);
            }
        }

        [DoNotNotify]
        public short NumCompressionWithRateInfo
        {
            get => IsManaged ? (short)GetValue(nameof(NumCompressionWithRateInfo)) : __numCompressionWithRateInfo;
            set
            {
                if (!IsManaged)
                { __numCompressionWithRateInfo = value; RaisePropertyChanged(nameof(NumCompressionWithRateInfo)); }
                else SetValue(nameof(NumCompressionWithRateInfo), value);
            }
        }

        /// <summary>
        /// Same fetch-once caching as Pauses and Compressions, backed by __records.
        /// </summary>
        public IList<CprMeterSessionFileRecordTable> Records => __records ?? (__records = GetListValue<CprMeterSessionFileRecordTable>(nameof(Records)));
        /// <summary>
        /// The explicit false is the bool default; unmanaged instances start with the flag cleared.
        /// </summary>
        private bool _isDBOld = false;

        [DoNotNotify]
        public bool IsDBOld
        {
            // Stored like the other scalars, so a managed instance keeps this flag in the store.
            get => IsManaged ? (bool)GetValue(nameof(IsDBOld)) : _isDBOld;
            set
            {
                if (!IsManaged)
                { _isDBOld = value; RaisePropertyChanged(nameof(IsDBOld)); }
                else SetValue(nameof(IsDBOld), value);
            }
        }
        /// <summary>
        /// Starts false for an unmanaged instance.
        /// </summary>
        private bool _isBrokenDatePopupShowed = false;

        [DoNotNotify]
        public bool IsBrokenDatePopupShowed
        {
            // A per-session flag: each record keeps its own value, read from the store once the
            // object is managed.
            get => IsManaged ? (bool)GetValue(nameof(IsBrokenDatePopupShowed)) : _isBrokenDatePopupShowed;
            set
            {
                if (!IsManaged)
                { _isBrokenDatePopupShowed = value; RaisePropertyChanged(nameof(IsBrokenDatePopupShowed)); }
                else SetValue(nameof(IsBrokenDatePopupShowed), value);
            }
        }
        /// <summary>
        /// Keeps the previous and next session as names, not object links, so nothing here checks
        /// that a named session exists.
        /// </summary>
        private string __prevoiusGoodSessionName;

        [DoNotNotify]
        public string PrevoiusGoodSessionName
        {
            // Returns null for an unmanaged instance until a name is assigned.
            get => IsManaged ? (string)GetValue(nameof(PrevoiusGoodSessionName)) : __prevoiusGoodSessionName;
            set
            {
                if (!IsManaged)
                { __prevoiusGoodSessionName = value; RaisePropertyChanged(nameof(PrevoiusGoodSessionName)); }
                else SetValue(nameof(PrevoiusGoodSessionName), value);
            }
        }
        private string __nextGoodSessionName;

        [DoNotNotify]
        public string NextGoodSessionName
        {
            // Read by name from the store once managed, like every other scalar here.
            get => IsManaged ? (string)GetValue(nameof(NextGoodSessionName)) : __nextGoodSessionName;
            set
            {
                if (!IsManaged)
                { __nextGoodSessionName = value; RaisePropertyChanged(nameof(NextGoodSessionName)); }
                else SetValue(nameof(NextGoodSessionName), value);
            }
        }
    }
}
