/*
 * Builds by hand a data set with one table, Table_group_kala, whose int code and string name
 * columns match what the adapter's SELECT returns. It also defines an adapter that runs one SQL
 * Server statement per method. Fill loads every row into whatever table it is given. InsertQuery,
 * UpdateQuery and DeleteQuery build parameterised commands and pass them to Execute, which opens a
 * new connection from the settings for each call and returns the count of affected rows. No
 * connection outlives a call, so the methods can be called in any order.
 */
namespace Daroo
{
    using System.Data;

    /// <summary>
    /// The data set the group form binds: the table Table_group_kala with the columns code and name.
    /// </summary>
    public class DataSet_daroo : DataSet
    {
        private DataTable tableTable_group_kala;

        public DataSet_daroo()
        {
            this.tableTable_group_kala = new DataTable("Table_group_kala");
            this.tableTable_group_kala.Columns.Add("code", typeof(int));
            this.tableTable_group_kala.Columns.Add("name", typeof(string));
            this.Tables.Add(this.tableTable_group_kala);
        }

        public DataTable Table_group_kala
        {
            get
            {
                return this.tableTable_group_kala;
            }
        }
    }
}

namespace Daroo.DataSet_darooTableAdapters
{
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Reads and writes Table_group_kala through the connection string of the program's settings.
    /// </summary>
    public class Table_group_kalaTableAdapter
    {
        /// <summary>
        /// Defaults to false, so Fill appends to rows already in the table; the table built above
        /// has no primary key, so filling it twice holds every group twice.
        /// </summary>
        private bool clearBeforeFill;

        public bool ClearBeforeFill
        {
            get
            {
                return this.clearBeforeFill;
            }
            set
            {
                this.clearBeforeFill = value;
            }
        }

        public int Fill(DataTable dataTable)
        {
            if (this.clearBeforeFill)
            {
                dataTable.Clear();
            }
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT code, name FROM Table_group_kala", Properties.Settings.Default.Database_darooConnectionString);
            // The adapter opens and closes its own connection here; the return value is the number
            // of rows added to the table.
            return adapter.Fill(dataTable);
        }

        public int InsertQuery(int code, string name)
        {
            SqlCommand command = new SqlCommand("INSERT INTO Table_group_kala (code, name) VALUES (@code, @name)");
            command.Parameters.Add("@code", SqlDbType.Int).Value = code;
            command.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value = name;
            return this.Execute(command);
        }

        /// <summary>
        /// Matching on Original_code rather than code lets the code itself change: UpdateQuery("x",
        /// 7, 2) moves group 2 to code 7; with no row at Original_code the result is 0.
        /// </summary>
        public int UpdateQuery(string name, int code, int Original_code)
        {
            SqlCommand command = new SqlCommand("UPDATE Table_group_kala SET name = @name, code = @code WHERE code = @Original_code");
            command.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value = name;
            command.Parameters.Add("@code", SqlDbType.Int).Value = code;
            command.Parameters.Add("@Original_code", SqlDbType.Int).Value = Original_code;
            return this.Execute(command);
        }

        public int DeleteQuery(int code)
        {
            SqlCommand command = new SqlCommand("DELETE FROM Table_group_kala WHERE code = @code");
            command.Parameters.Add("@code", SqlDbType.Int).Value = code;
            return this.Execute(command);
        }

        /// <summary>
        /// The using block disposes the connection even when ExecuteNonQuery throws, and the
        /// exception then reaches the caller unchanged; the result is the count of rows affected.
        /// </summary>
        private int Execute(SqlCommand command)
        {
            using (SqlConnection connection = new SqlConnection(Properties.Settings.Default.Database_darooConnectionString))
            {
                command.Connection = connection;
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }
    }
}
