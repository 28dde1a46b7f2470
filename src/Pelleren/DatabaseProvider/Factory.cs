/*
 * Hands out one shared Factory, and each CreateInstance call returns a new provider factory chosen
 * from DatabaseContext.DatabaseType. When DatabaseContext.Server is null or empty, CreateInstance
 * first reads the appSettings add entries of the file at DbAccess.configFileName, by position,
 * into DatabaseContext and decrypts the password. Once Server is set, later calls skip the file
 * until Server is emptied again, for example by DatabaseContext.Clear.
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Xml;
using System.Data.SqlTypes;
using DatabaseProvider;
using MySql.Data.MySqlClient;
using System.ServiceModel;

namespace Pelleren.DatabaseProvider
{
    public class Factory
    {
        /// <summary>
        /// volatile lets the double-checked lock in GetInstance hand other threads a fully
        /// constructed instance.
        /// </summary>
        static volatile Factory singleFactory = null;
        static object syncObj = new object();

        private Factory()
        {

        }

        public static Factory GetInstance()
        {
            if (singleFactory == null)
            {
                lock (syncObj)
                {
                    if (singleFactory == null)
                    {
                        singleFactory = new Factory();
                    }
                }
            }
            return singleFactory;
        }

        /// <summary>
        /// Create database instance by gmis.config
        /// </summary>
        /// <returns></returns>
        public IDbFactory CreateInstance()
        {
            if (string.IsNullOrEmpty(DatabaseContext.Server))
            {
                Crypt crypt = new Crypt();
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(DbAccess.configFileName);
                // Entries are read by position, not by key: type, server, database, user,
                // encrypted password, then an optional port. Fewer than five entries throws.
                XmlNodeList nodeList = xmlDoc.SelectNodes("configuration/appSettings/add");

                DatabaseContext.DatabaseType = nodeList[0].Attributes["value"].Value;
                DatabaseContext.Server = nodeList[1].Attributes["value"].Value;
                DatabaseContext.Database = nodeList[2].Attributes["value"].Value;

                DatabaseContext.Uid = nodeList[3].Attributes["value"].Value;
                DatabaseContext.Pwd = nodeList[4].Attributes["value"].Value;
                DatabaseContext.Pwd = crypt.Decrypto(DatabaseContext.Pwd);

                if(nodeList.Count >= 6)
                    DatabaseContext.Port = int.Parse(nodeList[5].Attributes["value"].Value);
            }

            // The match is exact and case-sensitive. Any other value, including an empty one,
            // falls through to SqlServerFactory.
            if (DatabaseContext.DatabaseType == "Access")
                return new AccessFactory();
            else if (DatabaseContext.DatabaseType == "SqlServer")
                return new SqlServerFactory();
            else if (DatabaseContext.DatabaseType == "MySql")
                return new MySqlFactory();
          
            return new SqlServerFactory();
        }
    }
}
