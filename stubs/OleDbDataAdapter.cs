// Stand-in for the Jet OLE DB engine, which cannot be had here: fills a DataTable from an
// SQLite query through Mono.Data.Sqlite, with columns typed as Jet gives them.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbDataAdapter : IDisposable
    {
        private readonly OleDbCommand command;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            command = selectCommand;
        }

        public int Fill(DataTable dataTable)
        {
            int rows = 0;
            using (SqliteDataReader reader = command.Inner.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    Type type = reader.GetFieldType(i);
                    dataTable.Columns.Add(reader.GetName(i), type == typeof(long) ? typeof(int) : type);
                }
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    for (int i = 0; i < values.Length; i++) values[i] = OleDbDataReader.AsJet(reader.GetValue(i));
                    dataTable.Rows.Add(values);
                    rows++;
                }
            }
            return rows;
        }

        public void Dispose()
        {
        }
    }
}
