/*
 * Holds connection settings in static fields that every caller in the process shares.
 * Factory.CreateInstance fills them from the config file whenever Server is null or empty, then
 * picks a provider from DatabaseType.
 */
namespace DatabaseProvider
{
    public static class DatabaseContext
    {
        static string _databaseType;
        public static string DatabaseType
        {
            set { _databaseType = value; }
            get { return _databaseType; }
        }
        static string _server;
        public static string Server
        {
            set { _server = value; }
            get { return _server; }
        }

        static string _database;
        public static string Database
        {
            set { _database = value; }
            get { return _database; }
        }

        static string _uid;
        public static string Uid
        {
            set { _uid = value; }
            get { return _uid; }
        }

        static string _pwd;
        public static string Pwd
        {
            set { _pwd = value; }
            get { return _pwd; }
        }
        /// <summary>
        /// Stays zero unless the config file has a sixth appSettings entry.
        /// </summary>
        static int _port = 0;
        public static int Port
        {
            set { _port = value; }
            get { return _port; }
        }

        /// <summary>
        /// Emptying Server makes the next Factory.CreateInstance re-read the config file. Port
        /// keeps its current value.
        /// </summary>
        public static void Clear()
        { 
            DatabaseType = "";
            Server = "";
            Uid = "";
            Pwd = "";
            Database = "";
        }
    }
}
