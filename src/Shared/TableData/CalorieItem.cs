/*
 * LINQ to SQL entity for a food item with a database-generated ID, stored image bytes and a
 * calorie total, plus two in-memory properties for display. Mapped setters follow the same
 * pattern: skip unchanged values, raise PropertyChanging, store, then raise PropertyChanged. Only
 * members marked Column are loaded and saved, so ItemImageUrl and CalorieCountDayView exist only
 * on the object in memory.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO.IsolatedStorage;

namespace taldeTor.SnapACalorie.TableData
{
    [Table]
    public class CalorieItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Default constructor
        public CalorieItem()
        {
        }

        /// <summary>
        /// Database identity key; AutoSync.OnInsert writes the generated value back after insert,
        /// so a new item reads 0 until changes are submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, CanBeNull = false, AutoSync = AutoSync.OnInsert, DbType = "int not null identity")]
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

        private string _ItemImageUrl = string.Empty;
        /// <summary>
        /// Not marked as a column, so this value is never written to or read from the table.
        /// </summary>
        public string ItemImageUrl
        {
            get
            {
                return _ItemImageUrl;
            }
            set
            {
                if (_ItemImageUrl != value)
                {
                    _ItemImageUrl = value;
                    NotifyPropertyChanging("ItemImageUrl");
                    NotifyPropertyChanged("ItemImageUrl");
                }
            }
        }

        /// <summary>
        /// Image bytes are stored in the table; ImageConverter turns them into a bitmap for
        /// display.
        /// </summary>
        [Column(Storage = "_ItemImage")]
        public byte[] ItemImage
        {
            get
            {
                return _ItemImage;
            }
            set
            {
                // Arrays are compared by reference, so assigning a new array with the same bytes
                // still raises both events, while editing the current array in place raises none.
                if (_ItemImage != value)
                {
                    NotifyPropertyChanging("ItemImage");
                    _ItemImage = value;
                    NotifyPropertyChanged("ItemImage");
                }
            }
        }

        private byte[] _ItemImage;

        /// <summary>
        /// Storage lets LINQ to SQL fill the field directly when loading, bypassing these
        /// notifications.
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

        private CalorieCount _CalorieCountDayView;

        /// <summary>
        /// Not a column and has no association attribute, so LINQ to SQL never fills or saves it;
        /// callers must set it themselves.
        /// </summary>
        public CalorieCount CalorieCountDayView
        {
            get
            {
                return _CalorieCountDayView;
            }
            set
            {
                if (_CalorieCountDayView != value)
                {
                    NotifyPropertyChanging("CalorieCountDayView");
                    _CalorieCountDayView = value;
                    NotifyPropertyChanged("CalorieCountDayView");
                }
            }
        }

        /// <summary>
        /// Row version compared on update and delete to detect concurrent changes.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Creates the NotifyPropertyChanged event so that bindings receive changes as they happen
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(String propertyName)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (null != handler)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        #endregion
    }
}
