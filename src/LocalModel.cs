/*
 * Base row type for every model here, adding an id and an indexed userId.
 */
namespace SolveTec
{
    public class LocalModel {
        /// <summary>
        /// SQLite assigns id itself when a row is inserted.
        /// </summary>
        [SQLite4Unity3d.PrimaryKey,SQLite4Unity3d.AutoIncrement]
        public int id { get; set; }

        [SQLite4Unity3d.Indexed]
        public string userId { get ; set ; }

    }
}
