/*
 * LINQ to SQL entity for one stored calorie count, linking a calorie item ID to a calorie total
 * and a timestamp. Each setter does nothing when the value is unchanged; otherwise it raises
 * PropertyChanging, stores the value, then raises PropertyChanged, which lets a DataContext track
 * edits and lets bindings refresh.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace taldeTor.SnapACalorie.TableData
{
    [Table]
    public class CalorieCount : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public CalorieCount()
        {
        }

        /// <summary>
        /// Key generated by the database identity; AutoSync.OnInsert copies the new value back into
        /// this object after an insert is submitted, so it stays 0 until then.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, CanBeNull = false, AutoSync = AutoSync.OnInsert, DbType = "int not null identity")]
        public int CalorieCountID
        {
            get
            {
                return _CalorieCountID;
            }
            set
            {
                if (_CalorieCountID != value)
                {
                    NotifyPropertyChanging("CalorieCountID");
                    _CalorieCountID = value;
                    NotifyPropertyChanged("CalorieCountID");
                }
            }
        }
        private int _CalorieCountID;

        /// <summary>
        /// Plain column with no association attribute, so the link to a CalorieItem is kept by ID
        /// value only and nothing is loaded through it.
        /// </summary>
        [Column]
        public int CalorieItemID
        {
            get
            {
                return _CalorieItemID;
            }
            set
            {
                if (_CalorieItemID != value)
                {
                    NotifyPropertyChanging("CalorieItemID");
                    _CalorieItemID = value;
                    NotifyPropertyChanged("CalorieItemID");
                }
            }
        }
        private int _CalorieItemID;

        /// <summary>
        /// Storage names the backing field, so LINQ to SQL reads and writes _TotalCalories directly
        /// when loading rows, without running the setter or its notifications.
        /// </summary>
        [Column(Storage = "_TotalCalories")]
        public double TotalCalories
        {
            get
            {
                return _TotalCalories;
            }
            set
            {
                if (_TotalCalories != value)
                {
                    NotifyPropertyChanging("TotalCalories");
                    _TotalCalories = value;
                    NotifyPropertyChanged("TotalCalories");
                }
            }
        }
        private double _TotalCalories;

        /// <summary>
        /// Mapped through its backing field like TotalCalories, so values loaded from the table
        /// raise no change events.
        /// </summary>
        [Column(Storage = "_DateStamp")]
        public DateTime DateStamp
        {
            get
            {
                return _DateStamp;
            }
            set
            {
                if (_DateStamp != value)
                {
                    NotifyPropertyChanging("DateStamp");
                    _DateStamp = value;
                    NotifyPropertyChanged("DateStamp");
                }
            }
        }

        /// <summary>
        /// A new count is stamped with local time when it is constructed unless DateStamp is set
        /// later.
        /// </summary>
        private DateTime _DateStamp = DateTime.Now;

        /// <summary>
        /// Version column used for optimistic concurrency checks when rows are updated or deleted.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate first keeps a handler that unsubscribes between the null check
            // and the call from causing a null invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        private void NotifyPropertyChanging(String propertyName)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (null != handler)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
