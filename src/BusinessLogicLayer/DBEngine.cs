using System;
using System.Data;
using System.Data.SqlClient;

namespace BusinessLogicLayer
{
    /// <summary>
    /// Reads tables of the database the connection string names. The callers pass the field list,
    /// the where clause and the order as SQL fragments.
    /// </summary>
    public class DBEngine
    {
        string connectionString;

        public DBEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataTable GetDataTable(string table, string fields, string where)
        {
            return GetDataTable(table, fields, where, null);
        }

        /// <summary>
        /// Selects fields from table, with the where clause and the order when they are not null.
        /// </summary>
        public DataTable GetDataTable(string table, string fields, string where, string orderBy)
        {
            string query = "Select " + fields + " from " + table;
            if (where != null)
                query += " where " + where;
            if (orderBy != null)
                query += " order by " + orderBy;
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlDataAdapter da = new SqlDataAdapter(query, con))
            {
                da.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// The database server's current date and time.
        /// </summary>
        public DateTime GetDate()
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand("Select getdate()", con))
            {
                con.Open();
                return Convert.ToDateTime(cmd.ExecuteScalar());
            }
        }
    }
}
