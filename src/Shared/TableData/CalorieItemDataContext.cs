namespace taldeTor.SnapACalorie.TableData
{
    public class CalorieItemDataContext : System.Data.Linq.DataContext
    {
        // Table that stores the calorie items
        public System.Data.Linq.Table<CalorieItem> CalorieItems;
        // Table that stores calorie count for each individual photos
        public System.Data.Linq.Table<CalorieCount> CalorieCountItems;
        
        /// <summary>
        /// The isostore: prefix puts the database file in the application's isolated storage.
        /// </summary>
        public static string DBConnectionString = "Data Source=isostore:/SnapACalorie.sdf";

        public CalorieItemDataContext(string connectionString)
            : base(connectionString)
        {

        }
    }
}
