// Stand-in for the data access application block's SqlHelper, in the OleDb flavour through
// which this program sent its Access (Jet) SQL. Neither that block nor Access can be had here,
// so the same static calls run the statements on SQLite (Mono.Data.Sqlite). Text and
// TableDirect commands alike are run as whole statements, after each Jet date literal
// #a/b/yyyy# becomes 'yyyy-MM-dd' by Jet's rule: month first where that is a date, else day first.
using System;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Microsoft.ApplicationBlocks.Data
{
    public static class SqlHelper
    {
        // parameterValues: the values of the statement's ? marks in order, as OleDb binds them;
        // a date is stored as a Jet date literal is
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params object[] parameterValues)
        {
            using (SqliteConnection cn = Open(connectionString))
            using (SqliteCommand cmd = new SqliteCommand(JetToSqlite(commandText), cn))
            {
                foreach (object value in parameterValues)
                {
                    cmd.Parameters.Add(new SqliteParameter { Value = value is DateTime ? IsoDate((DateTime)value) : value });
                }
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            using (SqliteConnection cn = Open(connectionString))
            using (SqliteDataAdapter da = new SqliteDataAdapter(JetToSqlite(commandText), cn))
            {
                DataSet ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
        }

        // null where no row comes back, DBNull where the row holds NULL
        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText)
        {
            using (SqliteConnection cn = Open(connectionString))
            using (SqliteCommand cmd = new SqliteCommand(JetToSqlite(commandText), cn))
            using (IDataReader rd = cmd.ExecuteReader())
            {
                return rd.Read() ? rd.GetValue(0) : null;
            }
        }

        private static SqliteConnection Open(string connectionString)
        {
            SqliteConnection cn = new SqliteConnection(connectionString);
            cn.Open();
            return cn;
        }

        private static string IsoDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string JetToSqlite(string commandText)
        {
            return Regex.Replace(commandText, @"#(\d{1,2}/\d{1,2}/\d{4})#", m =>
            {
                DateTime date;
                if (DateTime.TryParseExact(m.Groups[1].Value, "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParseExact(m.Groups[1].Value, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return "'" + IsoDate(date) + "'";
                }
                return m.Value;
            });
        }
    }
}
