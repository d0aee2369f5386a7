// Stand-in for the Jet OLE DB engine, which cannot be had here: a test file is an SQLite
// database under its .mdb name, opened through Mono.Data.Sqlite.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        private readonly string path;
        internal readonly SqliteConnection Inner;

        public OleDbConnection(string connectionString)
        {
            path = DataSourcePath(connectionString);
            Inner = new SqliteConnection("Data Source=" + path);
        }

        // Only Data Source is read; the Provider and Jet OLEDB keys, the database password among
        // them, are accepted and not checked (SQLite files have none).
        private static string DataSourcePath(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0 || part.Substring(0, eq).Trim().ToLowerInvariant() != "data source") continue;
                string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                return part.Substring(eq + 1).Trim().Replace("|DataDirectory|", dataDirectory)
                    .Replace('\\', Path.DirectorySeparatorChar);
            }
            return string.Empty;
        }

        public void Open()
        {
            // As Jet does, a missing file fails to open and is not created.
            if (!File.Exists(path)) throw new FileNotFoundException("Could not find file '" + path + "'.", path);
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
