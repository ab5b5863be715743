/*
 * Maps one CPR session to a row in the SQLite table Episode and also acts as a bindable item for
 * the UI. Stored columns hold session identity, device data, durations and transfer times;
 * properties marked Ignore hold transient button colours, progress and error state that are never
 * saved. Many setters raise PropertyChanged so bound views refresh. The instance methods insert,
 * update and delete this row by Id, and CheckIfRecordExists finds the row by Name and copies its
 * Id here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CPRMeter.Services.Interfaces;
using SQLite;
using Xamarin.Forms;

namespace CPRMeter.Models.SQLite_Models
{
    /// <summary>
    /// Rows live in the Episode table; each public property without Ignore maps to a column.
    /// </summary>
    [Table("Episode")]
    public class Episode
    {
        /// <summary>
        /// Backing field for Sessionid; Name is stored as its own column.
        /// </summary>
        private string _sessionId;
        private string _btnTransferText;
        private Color _btnTransferTextColor;
        private Color _btnTransferBorderColor;
        private string _estimatedTimeString;
        private Color _btnTransferBGColor;
        private Color _flowFractionPercentage;

        private string _transferredDate, _transferredDateOnly;
        private string _transferredTime;
        private double _progressUpdate;
        private bool _isSessionTransferredDateVisible;
        private string _inactivityPercent;
        private string _pauseCount;
        private string _averagePauseTime;

        /// <summary>
        /// SQLite assigns this on Insert. Update and DeleteRecord find the row by this value, so it
        /// must be set first, e.g. by AddEpisode or CheckIfRecordExists.
        /// </summary>
        [PrimaryKey, AutoIncrement] public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Setting the session id also overwrites Name. CheckIfRecordExists matches rows by Name, so
        /// both values stay the same.
        /// </summary>
        public string Sessionid
        {
            get { return _sessionId; }
            set
            {
                Name = value;
                _sessionId = value;
            }
        }

        public DateTime Date { get; set; }
        public string SessionType { get; set; }
        public string SurfaceType { get; set; }
        public string IncidentNumber { get; set; }
        public string Comment { get; set; }
        public string DeviceName { get; set; }
        public int DeviceId { get; set; }

        public string RecordDate { get; set; }

        public string Duration { get; set; }

        public string StartTime { get; set; }
        public string EndTime { get; set; }

        public string DateValid { get; set; }
        public bool IsDateValid { get; set; }
        public string SessionLocation { get; set; }

        public bool IsHelpOptionVisible { get; set; }
        public bool IsHelpHyperLinkVisible { get; set; }
        public bool IsEditedVisible { get; set; }

        public long DeviceSerialNumber { get; set; }

        /// <summary>
        /// Not stored, so every fetched Episode has a null Summary until code assigns one in
        /// memory.
        /// </summary>
        [Ignore] public Summary Summary { get; set; }

        public int DurationInMins { get; set; }

        public int DurationInSeconds { get; set; }

        public string CPRMeterFirmwareVersion { get; set; }

        public string CPRMeterSoftwareVersion { get; set; }

        /// <summary>
        /// Not stored; fetched rows always read false and null here.
        /// </summary>
        [Ignore] public bool HasError { get; set; } = false;

        [Ignore] public string ErrorMessage { get; set; }


        /// <summary>
        /// Stored as a column and also notifies bound views when set.
        /// </summary>
        public bool IsSessionTransferredDateVisible
        {
            get { return _isSessionTransferredDateVisible; }
            set
            {
                _isSessionTransferredDateVisible = value;
                OnPropertyChanged(nameof(IsSessionTransferredDateVisible));
            }
        }

        /// <summary>
        /// Not stored and raises no PropertyChanged, so setting it does not refresh bound views.
        /// </summary>
        [Ignore]
        public bool IsUploadVisible { get; set; } = false;

        [Ignore]
        public string BtnTransferText
        {
            get { return _btnTransferText; }

            set
            {
                _btnTransferText = value;
                OnPropertyChanged("BtnTransferText");
            }
        }

        [Ignore]
        public Color BtnTransferTextColor
        {
            get { return _btnTransferTextColor; }
            set
            {
                _btnTransferTextColor = value;
                OnPropertyChanged("BtnTransferTextColor");
            }
        }


        [Ignore]
        public Color BtnTransferBorderColor
        {
            get { return _btnTransferBorderColor; }
            set
            {
                _btnTransferBorderColor = value;
                OnPropertyChanged("BtnTransferBorderColor");
            }
        }

        [Ignore]
        public Color FlowFractionPercentage
        {
            get { return _flowFractionPercentage; }
            set
            {
                _flowFractionPercentage = value;
                OnPropertyChanged("FlowFractionPercentage");
            }
        }

        [Ignore]
        public string EstimatedTimeString
        {
            get { return _estimatedTimeString; }
            set
            {
                _estimatedTimeString = value;
                OnPropertyChanged("EstimatedTimeString");
            }
        }

        [Ignore]
        public Color BtnTransferBGColor
        {
            get { return _btnTransferBGColor; }
            set
            {
                _btnTransferBGColor = value;
                OnPropertyChanged("BtnTransferBGColor");
            }
        }

        /// <summary>
        /// Not stored, so it reads false on each freshly fetched row.
        /// </summary>
        [Ignore]
        public bool IsCalculationForButtonDone { get; set; } = false;

        /// <summary>
        /// Unlike the button properties, the transfer date and time strings are stored, so they
        /// survive a reload.
        /// </summary>
        public string TransferredDate
        {
            get { return _transferredDate; }
            set
            {
                _transferredDate = value;
                OnPropertyChanged("TransferredDate");
            }
        }

        public string TransferredDateOnly
        {
            get { return _transferredDateOnly; }
            set
            {
                _transferredDateOnly = value;
                OnPropertyChanged("TransferredDateOnly");
            }
        }

        public string TransferredTime
        {
            get { return _transferredTime; }
            set
            {
                _transferredTime = value;
                OnPropertyChanged("TransferredTime");
            }
        }


        [Ignore]
        public double ProgressUpdate
        {
            get { return _progressUpdate; }
            set
            {
                _progressUpdate = value;
                OnPropertyChanged("ProgressUpdate");
            }
        }

        /// <summary>
        /// Pause statistics are stored as preformatted strings and notify bound views when set.
        /// </summary>
        public string PauseCount
        {
            get { return _pauseCount; }
            set
            {
                _pauseCount = value;
                OnPropertyChanged("PauseCount");
            }
        }

        public string AveragePauseTime
        {
            get { return _averagePauseTime; }
            set
            {
                _averagePauseTime = value;
                OnPropertyChanged("AveragePauseTime");
            }
        }

        public string InactivityPercent
        {
            get { return _inactivityPercent; }
            set
            {
                _inactivityPercent = value;
                OnPropertyChanged("InactivityPercent");
            }
        }



        /// <summary>
        /// Listeners attach to this event directly; it fires only from setters that call
        /// OnPropertyChanged.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising when nothing has subscribed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        //Store a record in Episode
        public void AddEpisode(SQLiteConnection db)
        {
            // Writes every non-Ignore property as a new row through the given connection.
            db.Insert(this);
        }

        //Fetching all records from Episode
        public static List<Episode> FetchAllRecordsofEpisode(SQLiteConnection db)
        {
            // Ignore properties on the returned items keep their defaults, such as a null Summary.
            return db.Table<Episode>().ToList();
        }

        //Updating a current record Episode
        public int UpdateCurrentRecord(SQLiteConnection db)
        {
            // Matches the row by Id and returns the count of rows changed; with no row having that
            // Id, such as Id 0 before insert, the result is 0.
            return db.Update(this);
        }


        //Check if record exists
        public bool CheckIfRecordExists()
        {
            // Uses the connection from DependencyService rather than one passed in, and matches by
            // Name, which the Sessionid setter keeps equal to the session id.
            var episode = DependencyService.Get<IFileHelper>().DbConnection().Table<Episode>()
                .Where(epi => epi.Name.Equals(this.Name));
            // With no match it returns false and leaves Id unchanged.
            if (episode.Count() == 0)
            {
                return false;
            }

            // When several rows share the Name, the first returned one wins; copying its Id makes
            // later Update or DeleteRecord calls target that row.
            Id = episode.FirstOrDefault().Id;
            return true;
        }

        public bool DeleteRecord(SQLiteConnection db)
        {
            // Delete returns the number of rows removed for this primary key.
            var check = db.Delete<Episode>(Id);
            // Returns true only when exactly one row was removed, and false when no row had this
            // Id.
            if (check == 1)
            {
                return true;
            }

            return false;
        }
    }
}
