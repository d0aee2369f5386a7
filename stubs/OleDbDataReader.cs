// Stand-in for the Jet OLE DB engine, which cannot be had here: reads the rows of an SQLite
// query through Mono.Data.Sqlite, with values typed as Jet gives them.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbDataReader
    {
        private readonly SqliteDataReader inner;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            inner = reader;
        }

        public int FieldCount
        {
            get { return inner.FieldCount; }
        }

        public object this[int index]
        {
            get { return AsJet(inner.GetValue(index)); }
        }

        public bool Read()
        {
            return inner.Read();
        }

        public void Close()
        {
            inner.Close();
        }

        // Jet gives integers as Int32 (Long Integer), count(*) and max(id) among them; SQLite
        // gives an undeclared integer as Int64. Yes/no columns (declared YESNO) are already Boolean.
        internal static object AsJet(object value)
        {
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                return (int)(long)value;
            return value;
        }
    }
}
