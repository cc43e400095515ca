/*
 * Two ADO.NET helpers: one tests whether a connection string can open a connection, the other runs
 * a parameterized query and returns its rows as a DataTable.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NASA.PROCNASA.DataAccess
{
    public static class SqlHelper
    {
        public static bool VerifyDatabaseConnection(string connectionString)
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(connectionString))
                {
                    cn.Open();
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, including a malformed connection string, gives false with no
                // detail.
                return false;
            }
        }

        public static DataTable ExecuteDatatable(string sql, string connectionString, params SqlParameter[] parameters)
        {
            DataTable dt = new DataTable();
            using (SqlDataAdapter da = new SqlDataAdapter(sql, connectionString))
            {
                da.SelectCommand.Parameters.AddRange(parameters);
                // Fill opens and closes the connection itself, so no explicit Open is needed; a
                // statement that returns no rows gives an empty table.
                da.Fill(dt);
            }
            return dt;
        }
    }
}
