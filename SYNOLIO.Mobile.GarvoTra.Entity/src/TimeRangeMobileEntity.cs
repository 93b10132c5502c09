/*
 * Abstract base for mobile entities that span a start and end time; it raises PropertyChanged only
 * when either timestamp actually changes, and it renders both timestamps as a local-time range for
 * display. Subclasses get a fresh GUID on construction and can raise their own notifications
 * through NotifyChange.
 */
using SYNOLIO.Mobile.Entity;
using System;
using System.ComponentModel;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public abstract class TimeRangeMobileEntity : MobileEntity, INotifyPropertyChanged
    {
        protected TimeRangeMobileEntity()
        {
            // Each new instance gets a unique GUID, so GUID is only null if it is later set to
            // null.
            GUID = System.Guid.NewGuid();
        }

        public Guid? GUID {get;set;}

        public event PropertyChangedEventHandler? PropertyChanged;

        private DateTime? _StartTimestamp;
        public DateTime? StartTimestamp
        {
            get { return _StartTimestamp; }
            set
            {
                // Equal values are skipped so listeners get no redundant notifications; two nulls
                // compare as equal.
                if (_StartTimestamp != value)
                {
                    _StartTimestamp = value;
                    NotifyChange("StartTimestamp");
                }
            }
        }

        private DateTime? _EndTimestamp;
        public DateTime? EndTimestamp
        {
            get { return _EndTimestamp; }
            set
            {
                if (_EndTimestamp != value)
                {
                    _EndTimestamp = value;
                    NotifyChange("EndTimestamp");
                }
            }
        }
        public long OffsetTicks { get; set; }
        public int VehicleId { get; set; }
        
        protected void NotifyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string GetDescription()
        {
            // A null timestamp renders as an empty string, so a range with only a start shows
            // "<start> -> ".
            return (StartTimestamp == null ? string.Empty : StartTimestamp.Value.ToLocalTime().ToString())
                + " -> " + (EndTimestamp == null ? string.Empty : EndTimestamp.Value.ToLocalTime().ToString());
        }
    }
}
