using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace DBUtility
{
    /// <summary>
    /// Creates or opens the database %LOCALAPPDATA%\InfraRead\InfraRead.db with its table
    /// Path(Id, Name, Path, Type): the folders of PageMain, Type 0 listed, 1 removed.
    /// </summary>
    public class SQLiteOpenHelper
    {
        public static string DbPath
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The same folder is used by xmlConfig and logging.
                string appName = Assembly.GetEntryAssembly().GetName().Name;
                return Path.Combine(folder, appName, appName + ".db");
            }
        }

        public SQLiteOpenHelper()
        {
            // The directory must exist before CreateFile can make the file in it.
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            if (!File.Exists(DbPath))
            {
                SQLiteConnection.CreateFile(DbPath);
            }
            // IF NOT EXISTS makes repeated construction harmless and also covers a database file
            // that exists without the table.
            DbHelperSQLite.ExecuteSql("CREATE TABLE IF NOT EXISTS Path (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Path TEXT, Type INTEGER)");
        }
    }
}
