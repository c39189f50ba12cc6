/*
 * Opens one shared SQLite connection on first access and keeps it in a static field for the rest
 * of the run. The constructor creates the data folder, opens the file and makes the four tables
 * before any query can run. The other methods pass straight through to the connection and hand
 * back its lazy queries or its row counts.
 */
using System.Collections;
using System.Linq.Expressions;
using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// The local store: one SQLite database file in Application.persistentDataPath with a table
    /// per saved model.
    /// </summary>
    public class LocalRepository
    {
        private static LocalRepository instance;

        private readonly SQLite4Unity3d.SQLiteConnection connection;

        /// <summary>
        /// Opened on first use.
        /// </summary>
        public static LocalRepository Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalRepository(System.IO.Path.Combine(Application.persistentDataPath, "game.db"));
                }
                return instance;
            }
        }

        private LocalRepository(string path)
        {
            // Creating a folder that already exists does nothing; without the folder, the database
            // file could not be made on a first run.
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            connection = new SQLite4Unity3d.SQLiteConnection(path);
            // Tables that already exist keep their rows, so this runs safely at every launch.
            connection.CreateTable<LevelProgress>();
            connection.CreateTable<PassiveStat>();
            connection.CreateTable<AchievementProgress>();
            connection.CreateTable<Highscore>();
        }

        public SQLite4Unity3d.TableQuery<T> GetAll<T>() where T : new()
        {
            // The query is lazy: rows are read each time it is enumerated.
            return connection.Table<T>();
        }

        public SQLite4Unity3d.TableQuery<T> SearchFor<T>(Expression<System.Func<T, bool>> predicate) where T : new()
        {
            return connection.Table<T>().Where(predicate);
        }

        public int Insert<T>(T item)
        {
            return connection.Insert(item);
        }

        public int Update<T>(T item)
        {
            return connection.Update(item);
        }

        public int UpdateAll(IEnumerable items)
        {
            return connection.UpdateAll(items);
        }

        public int Delete<T>(T item)
        {
            return connection.Delete(item);
        }

        public int DeleteAll<T>()
        {
            return connection.DeleteAll<T>();
        }
    }
}
