using System.Data;
using System.Data.SQLite;

namespace DBUtility
{
    /// <summary>
    /// Runs SQL on the database of SQLiteOpenHelper.
    /// </summary>
    public static class DbHelperSQLite
    {
        public static string connectionString
        {
            // Rebuilt on every access from DbPath.
            get { return "Data Source=" + SQLiteOpenHelper.DbPath + ";Version=3;"; }
        }

        /// <summary>
        /// Runs a statement; returns the number of rows it changed.
        /// </summary>
        public static int ExecuteSql(string SQLString)
        {
            // Each call opens its own connection and disposes it before returning.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand(SQLString, connection))
            {
                connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a query; closing the reader closes its connection.
        /// </summary>
        public static SQLiteDataReader ExecuteReader(string strSQL)
        {
            SQLiteConnection connection = new SQLiteConnection(connectionString);
            SQLiteCommand cmd = new SQLiteCommand(strSQL, connection);
            try
            {
                connection.Open();
                // On success the reader owns the connection. The caller must dispose the reader to
                // close it.
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If Open or ExecuteReader throws, no reader owns the connection, so it is closed
                // here before rethrowing.
                connection.Close();
                throw;
            }
        }
    }
}
