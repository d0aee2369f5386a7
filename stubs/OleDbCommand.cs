// Stand-in for the Jet OLE DB engine, which cannot be had here: runs Jet SQL on the SQLite
// database of an OleDbConnection through Mono.Data.Sqlite.
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand : IDisposable
    {
        internal readonly SqliteCommand Inner;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            Inner = new SqliteCommand(JetToSqlite(cmdText), connection.Inner);
        }

        // Jet joins strings with &, SQLite with ||: an & outside quoted literals is rewritten.
        private static string JetToSqlite(string sql)
        {
            StringBuilder sb = new StringBuilder(sql.Length);
            bool quoted = false;
            foreach (char c in sql)
            {
                if (c == '\'') quoted = !quoted;
                if (c == '&' && !quoted) sb.Append("||"); else sb.Append(c);
            }
            return sb.ToString();
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(Inner.ExecuteReader());
        }

        public object ExecuteScalar()
        {
            return OleDbDataReader.AsJet(Inner.ExecuteScalar());
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
