/*
 * Holds one CPR session as a bindable model: its identity, device details, timing, compression
 * statistics, pause and compression lists, and the raw summary bytes. Every setter follows the
 * same steps. It ignores a value equal to the stored one; otherwise it stores the value and raises
 * PropertyChanged through Prism's BindableBase, so bound views refresh only on a real change. Two
 * read-only values are derived from others: SessionEndTimeUI from SessionEndTime and IsDBOld, and
 * BrokenName from EpisodeFolderName. The setters of those source properties also announce the
 * derived names. Setters do no validation, so the only ranges are those of the field types.
 */
using System;
using System.Collections.Generic;

using Zalrevel.Ble.CprMeter;
using CPRMeter.Enums;

using Newtonsoft.Json;

using Prism.Mvvm;

using CPRMeter.Models.Events;

namespace CPRMeter.Models
{
    /// <summary>
    /// BindableBase supplies OnPropertyChanged. A new property should copy the same steps: compare,
    /// return early, assign, then notify for its own name and for any derived property that reads
    /// it. Skipping the notification leaves bound views showing stale values.
    /// </summary>
    public class CprSession : BindableBase
    {
        private string _id;
        /// <summary>
        /// Strings are compared ordinally, so "A1" and "a1" differ and raise a notification.
        /// Assigning null over null is treated as equal and does nothing.
        /// </summary>
        public string Id
        {
            get => _id;
            set
            {
                if (string.Equals(_id, value, StringComparison.Ordinal))
                    return;

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        // Session date
        private DateTimeOffset _sessionEndTime;
        /// <summary>
        /// DateTimeOffset.Equals compares the UTC instant and ignores the offset. Assigning the
        /// same moment in another offset is therefore a no-op: with 10:00 +00:00 stored, setting
        /// 12:00 +02:00 keeps 10:00 +00:00. This matters because SessionEndTimeUI reads the clock
        /// part, not the instant.
        /// </summary>
        public DateTimeOffset SessionEndTime
        {
            get => _sessionEndTime;
            set
            {
                if (_sessionEndTime.Equals(value))
                    return;

                _sessionEndTime = value;

                // SessionEndTimeUI has no field and no setter of its own, so its change has to be
                // raised here. Without this call, a view bound to it would keep showing the old
                // end time.
                OnPropertyChanged(nameof(SessionEndTimeUI));
                OnPropertyChanged(nameof(SessionEndTime));
            }
        }
        /// <summary>
        /// DateTimeOffset.DateTime drops the offset and has Kind Unspecified, and ToLocalTime
        /// treats Unspecified as UTC. So when IsDBOld is false, the stored clock time is read as
        /// UTC and shifted into the local zone. For example, 10:00 with a local zone of UTC+2 shows
        /// 12:00, whatever offset was stored. When IsDBOld is true, the clock time is returned as
        /// stored.
        /// </summary>
        public DateTime SessionEndTimeUI
        {
            get
            {
                //OLD Sessions saved as Local Time but passed UTC Offset
                return !IsDBOld
                    ? SessionEndTime.DateTime.ToLocalTime()
                    : SessionEndTime.DateTime;
            }
        }

        // Session device name
        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value, StringComparison.Ordinal))
                    return;

                _deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        // Session device number
        private string _deviceNumber;
        public string DeviceNumber
        {
            get => _deviceNumber;
            set
            {
                if (string.Equals(_deviceNumber, value, StringComparison.Ordinal))
                    return;

                _deviceNumber = value;
                OnPropertyChanged(nameof(DeviceNumber));
            }
        }

        // Session total duration
        private TimeSpan _durationTime;
        /// <summary>
        /// TimeSpan equality is by ticks. Two durations that display alike but differ below the
        /// shown precision still count as a change and notify.
        /// </summary>
        public TimeSpan DurationTime
        {
            get => _durationTime;
            set
            {
                if (_durationTime.Equals(value))
                    return;

                _durationTime = value;
                OnPropertyChanged(nameof(DurationTime));
            }
        }

        // Session type: training or real
        private CprSessionType _sessionType;
        /// <summary>
        /// Enums are compared by their underlying value. Any integer cast to CprSessionType is
        /// stored without checking that it is a defined member, and the same holds for SurfaceType
        /// and SessionState.
        /// </summary>
        public CprSessionType SessionType
        {
            get => _sessionType;
            set
            {
                if (_sessionType == value)
                    return;

                _sessionType = value;
                OnPropertyChanged(nameof(SessionType));
            }
        }

        // Session surface type
        private SurfaceType _surfaceType;
        public SurfaceType SurfaceType
        {
            get => _surfaceType;
            set
            {
                if (_surfaceType == value)
                    return;

                _surfaceType = value;
                OnPropertyChanged(nameof(SurfaceType));
            }
        }

        // Session incident number
        private string _incidentNumber;
        public string IncidentNumber
        {
            get => _incidentNumber;
            set
            {
                if (string.Equals(_incidentNumber, value, StringComparison.Ordinal))
                    return;

                _incidentNumber = value;
                OnPropertyChanged(nameof(IncidentNumber));
            }
        }

        // Session comment
        private string _comment;
        public string Comment
        {
            get => _comment;
            set
            {
                if (string.Equals(_comment, value, StringComparison.Ordinal))
                    return;

                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        // Session good releases
        private string _goodRelease;
        /// <summary>
        /// This property and the depth, rate and force means below hold text and are compared
        /// ordinally, so "5" and "5.0" count as different values. Nothing in this class computes
        /// them from Compressions or from the count fields.
        /// </summary>
        public string GoodRelease
        {
            get => _goodRelease;
            set
            {
                if (string.Equals(_goodRelease, value, StringComparison.Ordinal))
                    return;

                _goodRelease = value;
                OnPropertyChanged(nameof(GoodRelease));
            }
        }

        // Session good depth
        private string _goodDepth;
        public string GoodDepth
        {
            get => _goodDepth;
            set
            {
                if (string.Equals(_goodDepth, value, StringComparison.Ordinal))
                    return;

                _goodDepth = value;
                OnPropertyChanged(nameof(GoodDepth));
            }
        }

        // Session mean depth
        private string _meanDepth;
        public string MeanDepth
        {
            get => _meanDepth;
            set
            {
                if (string.Equals(_meanDepth, value, StringComparison.Ordinal))
                    return;

                _meanDepth = value;
                OnPropertyChanged(nameof(MeanDepth));
            }
        }

        // Session compression good rate percentage
        private double _compressionGoodRatePercentage;
        /// <summary>
        /// Compared with double ==. NaN never equals itself, so assigning NaN notifies every time.
        /// 0.0 and -0.0 compare equal, so the second of the two is ignored and the first sign stays
        /// stored.
        /// </summary>
        public double CompressionGoodRatePercentage
        {
            get => _compressionGoodRatePercentage;
            set
            {
                if (_compressionGoodRatePercentage == value)
                    return;

                _compressionGoodRatePercentage = value;
                OnPropertyChanged(nameof(CompressionGoodRatePercentage));
            }
        }

        // Session mean rate
        private string _meanRate;
        public string MeanRate
        {
            get => _meanRate;
            set
            {
                if (string.Equals(_meanRate, value, StringComparison.Ordinal))
                    return;

                _meanRate = value;
                OnPropertyChanged(nameof(MeanRate));
            }
        }

        // Session mean force
        private string _meanForce;
        public string MeanForce
        {
            get => _meanForce;
            set
            {
                if (string.Equals(_meanForce, value, StringComparison.Ordinal))
                    return;

                _meanForce = value;
                OnPropertyChanged(nameof(MeanForce));
            }
        }

        // Session good rate
        private int _goodRate;
        /// <summary>
        /// None of the integer totals here is tied to another or to the list sizes. For example,
        /// NoOfCompressions is not updated when Compressions changes, so whoever fills the model
        /// must keep them in step.
        /// </summary>
        public int GoodRate
        {
            get => _goodRate;
            set
            {
                if (_goodRate == value)
                    return;

                _goodRate = value;
                OnPropertyChanged(nameof(GoodRate));
            }
        }

        // Session number of compressions
        private int _noOfCompressions;
        public int NoOfCompressions
        {
            get => _noOfCompressions;
            set
            {
                if (_noOfCompressions == value)
                    return;

                _noOfCompressions = value;
                OnPropertyChanged(nameof(NoOfCompressions));
            }
        }

        // Session total time
        private int _sessionTime;
        /// <summary>
        /// SessionTime, CompressionTime and PauseTime are independent ints. Nothing enforces that
        /// compression time plus pause time equals session time, or that CompressionFraction
        /// matches their ratio.
        /// </summary>
        public int SessionTime
        {
            get => _sessionTime;
            set
            {
                if (_sessionTime == value)
                    return;

                _sessionTime = value;
                OnPropertyChanged(nameof(SessionTime));
            }
        }

        // Session compression time
        private int _compressionTime;
        public int CompressionTime
        {
            get => _compressionTime;
            set
            {
                if (_compressionTime == value)
                    return;

                _compressionTime = value;
                OnPropertyChanged(nameof(CompressionTime));
            }
        }

        // Session pause time
        private int _pauseTime;
        public int PauseTime
        {
            get => _pauseTime;
            set
            {
                if (_pauseTime == value)
                    return;

                _pauseTime = value;
                OnPropertyChanged(nameof(PauseTime));
            }
        }

        // Session compression fraction
        private int _compressionFraction;
        public int CompressionFraction
        {
            get => _compressionFraction;
            set
            {
                if (_compressionFraction == value)
                    return;

                _compressionFraction = value;
                OnPropertyChanged(nameof(CompressionFraction));
            }
        }

        // Session mean pause duration
        private int _meanPause;
        public int MeanPause
        {
            get => _meanPause;
            set
            {
                if (_meanPause == value)
                    return;

                _meanPause = value;
                OnPropertyChanged(nameof(MeanPause));
            }
        }

        // Session inactivities
        private IList<CompressionInactivity> _pauses;
        /// <summary>
        /// Compared with object.Equals. For list types that do not override Equals, that means by
        /// reference. Adding or removing items in the existing list calls no setter and raises
        /// nothing; bound views refresh only when a different list instance is assigned.
        /// </summary>
        public IList<CompressionInactivity> Pauses
        {
            get => _pauses;
            set
            {
                if (Equals(_pauses, value))
                    return;

                _pauses = value;
                OnPropertyChanged(nameof(Pauses));
            }
        }

        // Session comps
        private IList<CompressionEventModel> _compressions;
        /// <summary>
        /// Same rule as Pauses: only assigning a new list instance notifies, and in-place edits to
        /// the items stay silent.
        /// </summary>
        public IList<CompressionEventModel> Compressions
        {
            get => _compressions;
            set
            {
                if (Equals(_compressions, value))
                    return;

                _compressions = value;
                OnPropertyChanged(nameof(Compressions));
            }
        }

        // Session number of good compressions
        private int _numOfPerfectCompressions;
        public int NumOfPerfectCompressions
        {
            get => _numOfPerfectCompressions;
            set
            {
                if (_numOfPerfectCompressions == value)
                    return;

                _numOfPerfectCompressions = value;
                OnPropertyChanged(nameof(NumOfPerfectCompressions));
            }
        }

        // Session storage state
        private bool _isImported;
        public bool IsImported
        {
            get => _isImported;
            set
            {
                if (_isImported == value)
                    return;

                _isImported = value;
                OnPropertyChanged(nameof(IsImported));
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        // Session state
        private SessionState _sessionState = SessionState.Download;
        /// <summary>
        /// Starts as Download rather than the enum's zero value. A newly constructed session is in
        /// Download, and so is one read by Newtonsoft.Json from text that lacks this property,
        /// because the field initializer runs before deserialization fills members.
        /// </summary>
        public SessionState SessionState
        {
            get => _sessionState;
            set
            {
                if (_sessionState == value)
                    return;

                _sessionState = value;
                OnPropertyChanged(nameof(SessionState));
            }
        }

        // Session summary file
        private CprMeterSummaryFile _summaryFile;
        /// <summary>
        /// JsonIgnore makes Newtonsoft.Json skip this property in both directions. A session read
        /// back from JSON has SummaryFile null, and of the summary data only the SummaryDataFile
        /// bytes travel in the JSON.
        /// </summary>
        [JsonIgnore]
        public CprMeterSummaryFile SummaryFile
        {
            get => _summaryFile;
            set
            {
                if (Equals(_summaryFile, value))
                    return;

                _summaryFile = value;
                OnPropertyChanged(nameof(SummaryFile));
            }
        }

        // Session records file in table format
        private IList<CprMeterSessionFileRecordTable> _records;
        /// <summary>
        /// Excluded like SummaryFile. Of the record data, only RecordsAsString, a plain string
        /// property, is written to and read from JSON.
        /// </summary>
        [JsonIgnore]
        public IList<CprMeterSessionFileRecordTable> Records
        {
            get => _records;
            set
            {
                if (Equals(_records, value))
                    return;

                _records = value;
                OnPropertyChanged(nameof(Records));
            }
        }

        // Session records reconstructed into string
        private string _recordsAsString;
        public string RecordsAsString
        {
            get => _recordsAsString;
            set
            {
                if (string.Equals(_recordsAsString, value, StringComparison.Ordinal))
                    return;

                _recordsAsString = value;
                OnPropertyChanged(nameof(RecordsAsString));
            }
        }

        /// <summary>
        /// Takes the text before the first dot, or the whole name when there is no dot. Example:
        /// "ep7.old.bin" gives "ep7", "ep7" gives "ep7", and ".bin" gives an empty string. With no
        /// EpisodeFolderName it is null.
        /// </summary>
        public string BrokenName => EpisodeFolderName?.Split('.').Length > 1
            ? EpisodeFolderName.Split('.')[0]
            : EpisodeFolderName;


        /// <summary>
        /// HasBrokenDate and IsBrokenDatePopupAlreadyShowed are plain flags with no link in this
        /// class to SessionEndTime or SessionStartDateTime. Setting one neither changes nor
        /// announces the other.
        /// </summary>
        private bool _hasBrokenDate;
        public bool HasBrokenDate
        {
            get => _hasBrokenDate;
            set
            {
                if (_hasBrokenDate == value)
                    return;

                _hasBrokenDate = value;
                OnPropertyChanged(nameof(HasBrokenDate));
            }
        }

        // Most recent good session
        private string _mostRecentGoodSessionName;
        /// <summary>
        /// MostRecentGoodSessionName and PreviousGoodSessionName are stored as names only, not as
        /// references to other CprSession objects. No lookup or check happens here.
        /// </summary>
        public string MostRecentGoodSessionName
        {
            get => _mostRecentGoodSessionName;
            set
            {
                if (string.Equals(_mostRecentGoodSessionName, value, StringComparison.Ordinal))
                    return;

                _mostRecentGoodSessionName = value;
                OnPropertyChanged(nameof(MostRecentGoodSessionName));
            }
        }

        // Previous good session
        private string _previousGoodSessionName;
        public string PreviousGoodSessionName
        {
            get => _previousGoodSessionName;
            set
            {
                if (string.Equals(_previousGoodSessionName, value, StringComparison.Ordinal))
                    return;

                _previousGoodSessionName = value;
                OnPropertyChanged(nameof(PreviousGoodSessionName));
            }
        }

        private bool _isBrokenDatePopupAlreadyShowed;
        public bool IsBrokenDatePopupAlreadyShowed
        {
            get => _isBrokenDatePopupAlreadyShowed;
            set
            {
                if (_isBrokenDatePopupAlreadyShowed == value)
                    return;

                _isBrokenDatePopupAlreadyShowed = value;

                OnPropertyChanged(nameof(IsBrokenDatePopupAlreadyShowed));
            }
        }

        private string _cPRmeterSerialNumber;
        /// <summary>
        /// Device Serial Number (attachedDeviceSerialNumber)
        /// </summary>
        public string CPRmeterSerialNumber
        {
            get => _cPRmeterSerialNumber;
            set
            {
                if (string.Equals(_cPRmeterSerialNumber, value, StringComparison.Ordinal))
                    return;

                _cPRmeterSerialNumber = value;
                OnPropertyChanged(nameof(CPRmeterSerialNumber));
            }
        }

        /// <summary>
        /// Firmware Version (attachedDeviceFirmwareVersion)
        /// </summary>
        private string _firmwareVersionCPRmeter;
        public string FirmwareVersionCPRmeter
        {
            get => _firmwareVersionCPRmeter;
            set
            {
                if (string.Equals(_firmwareVersionCPRmeter, value, StringComparison.Ordinal))
                    return;

                _firmwareVersionCPRmeter = value;
                OnPropertyChanged(nameof(FirmwareVersionCPRmeter));
            }
        }

        private string _softwareVersionApplication;
        /// <summary>
        /// Software version (dataFileSourceSoftwareVersion)
        /// </summary>
        public string SoftwareVersionApplication
        {
            get => _softwareVersionApplication;
            set
            {
                if (string.Equals(_softwareVersionApplication, value, StringComparison.Ordinal))
                    return;

                _softwareVersionApplication = value;
                OnPropertyChanged(nameof(SoftwareVersionApplication));
            }
        }

        /// <summary>
        /// Volume Number
        /// </summary>
        private byte _volumeNumber;
        /// <summary>
        /// The byte range is 0 to 255. A larger int must be narrowed by the caller with an explicit
        /// cast, which wraps in an unchecked context: (byte)300 stores 44.
        /// </summary>
        public byte VolumeNumber
        {
            get => _volumeNumber;
            set
            {
                if (_volumeNumber == value)
                    return;

                _volumeNumber = value;
                OnPropertyChanged(nameof(VolumeNumber));
            }
        }

        private string _episodeFolderName;
        /// <summary>
        /// BrokenName is derived from this value, so it is announced here before EpisodeFolderName.
        /// Setting "ep7.old" makes BrokenName "ep7". Any change raises BrokenName, even when the
        /// part before the first dot stays the same, as from "ep7.a" to "ep7.b".
        /// </summary>
        public string EpisodeFolderName
        {
            get => _episodeFolderName;
            set
            {
                if (string.Equals(_episodeFolderName, value, StringComparison.Ordinal))
                    return;

                _episodeFolderName = value;
                OnPropertyChanged(nameof(BrokenName));
                OnPropertyChanged(nameof(EpisodeFolderName));

            }
        }

        private int _episodeId;
        public int EpisodeId
        {
            get => _episodeId;
            set
            {
                if (_episodeId == value)
                    return;

                _episodeId = value;
                OnPropertyChanged(nameof(EpisodeId));
            }
        }

        private byte[] _summaryDataFile;
        /// <summary>
        /// Arrays do not override Equals, so this is a reference comparison. A new array with
        /// identical bytes still notifies, while changing bytes inside the stored array notifies
        /// nothing. Newtonsoft.Json writes a byte array as a Base64 string.
        /// </summary>
        public byte[] SummaryDataFile
        {
            get => _summaryDataFile;
            set
            {
                if (Equals(_summaryDataFile, value))
                    return;

                _summaryDataFile = value;
                OnPropertyChanged(nameof(SummaryDataFile));
            }
        }

        /// <summary>
        /// StartDate and start Time for session
        /// </summary>
        DateTimeOffset _sessionStartDateTime;
        /// <summary>
        /// The DateTimeOffset == operator compares UTC instants, like Equals on SessionEndTime.
        /// Re-assigning the same moment in another offset is ignored and the first offset stays
        /// stored. SessionEndTimeUI does not read this value.
        /// </summary>
        public DateTimeOffset SessionStartDateTime
        {
            get => _sessionStartDateTime;
            set
            {
                if (_sessionStartDateTime == value)
                    return;

                _sessionStartDateTime = value;
                OnPropertyChanged(nameof(SessionStartDateTime));
            }
        }
        private short _startTime;
        /// <summary>
        /// StartTime and StopTime are 16-bit, from -32768 to 32767. This class does not relate them
        /// to each other or to SessionStartDateTime.
        /// </summary>
        public short StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime == value)
                    return;

                _startTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }

        private short _stopTime;
        public short StopTime
        {
            get => _stopTime;
            set
            {
                if (_stopTime == value)
                    return;

                _stopTime = value;
                OnPropertyChanged(nameof(StopTime));
            }
        }

        private byte _compressionInactivityPercent;
        /// <summary>
        /// Held in a byte, so values from 0 to 255 are accepted. Nothing here limits it to 100.
        /// </summary>
        public byte CompressionInactivityPercent
        {
            get => _compressionInactivityPercent;
            set
            {
                if (_compressionInactivityPercent == value)
                    return;

                _compressionInactivityPercent = value;
                OnPropertyChanged(nameof(CompressionInactivityPercent));
            }
        }

        private short _numCompressionTotal;
        /// <summary>
        /// The counters below are shorts with a maximum of 32767. Nothing checks that the
        /// correct-release, adequate-depth, adequate-rate or with-rate-info counts stay at or below
        /// NumCompressionTotal.
        /// </summary>
        public short NumCompressionTotal
        {
            get => _numCompressionTotal;
            set
            {
                if (_numCompressionTotal == value)
                    return;

                _numCompressionTotal = value;
                OnPropertyChanged(nameof(NumCompressionTotal));
            }
        }

        private short _numCompressionCorrectRelease;
        public short NumCompressionCorrectRelease
        {
            get => _numCompressionCorrectRelease;
            set
            {
                if (_numCompressionCorrectRelease == value)
                    return;

                _numCompressionCorrectRelease = value;
                OnPropertyChanged(nameof(NumCompressionCorrectRelease));
            }
        }

        private short _numCompressionAdequateDepth;
        public short NumCompressionAdequateDepth
        {
            get => _numCompressionAdequateDepth;
            set
            {
                if (_numCompressionAdequateDepth == value)
                    return;

                _numCompressionAdequateDepth = value;
                OnPropertyChanged(nameof(NumCompressionAdequateDepth));
            }
        }

        private short _numCompressionAdequateRate;
        public short NumCompressionAdequateRate
        {
            get => _numCompressionAdequateRate;
            set
            {
                if (_numCompressionAdequateRate == value)
                    return;

                _numCompressionAdequateRate = value;
                OnPropertyChanged(nameof(NumCompressionAdequateRate));
            }
        }

        private short _numCompressionWithRateInfo;
        public short NumCompressionWithRateInfo
        {
            get => _numCompressionWithRateInfo;
            set
            {
                if (_numCompressionWithRateInfo == value)
                    return;

                _numCompressionWithRateInfo = value;
                OnPropertyChanged(nameof(NumCompressionWithRateInfo));
            }
        }


        private bool _isDBOld;
        /// <summary>
        /// Selects which branch SessionEndTimeUI takes, so flipping it changes the displayed end
        /// time without touching SessionEndTime. Example: with 10:00 stored and a local zone of
        /// UTC+2, switching to true changes the shown 12:00 back to 10:00.
        /// </summary>
        public bool IsDBOld
        {
            get { return _isDBOld; }
            set
            {
                if (_isDBOld == value)
                    return;

                _isDBOld = value;

                // As in the SessionEndTime setter, the derived name is raised here. Without it,
                // views would keep the value computed under the previous IsDBOld.
                OnPropertyChanged(nameof(SessionEndTimeUI));
                OnPropertyChanged(nameof(IsDBOld));
            }
         }



    }
}
