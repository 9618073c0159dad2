/*
 * Thin ADO.NET wrapper around one SqlConnection built from the "constr" connection string. Most
 * methods open the shared connection if it is closed, run a command and close it again; the
 * string-based fill methods instead let SqlDataAdapter use its own connection. Failures are
 * rethrown as plain Exceptions whose message is a short tag plus the original message. Write
 * methods run inside a transaction tracked by sqlTrans, IsStarted and IsCommited, begun by
 * StartTrasaction and ended by CommitTransaction or RollbackTransaction, so one instance serves
 * one caller at a time.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Configuration;
using System.EnterpriseServices;

public class DataAccessLayer
{
    #region Declaration
    /// <summary>
    /// Current transaction, shared by the ExecuteNonquery overloads and
    /// ExecuteNonqueryWithoutTransaction; null when none is active.
    /// </summary>
    private SqlTransaction sqlTrans;
    /// <summary>
    /// The connection used by every method except the string-based fill methods; its state decides
    /// whether OpenConnection and CloseConnection act.
    /// </summary>
    private SqlConnection SqlConn = new SqlConnection();
    /// <summary>
    /// Reused for all string-based commands, so its text, type and parameters carry over from the
    /// previous call until overwritten.
    /// </summary>
    SqlCommand sqlCommand = new SqlCommand();
    string conString = string.Empty;
    /// <summary>
    /// True between StartTrasaction and commit or rollback; it blocks a second BeginTransaction, so
    /// an ExecuteNonquery run inside a caller's transaction joins it and commits it.
    /// </summary>
    private bool IsStarted;
    /// <summary>
    /// Set false when a transaction begins and true only after a successful commit; the catch
    /// blocks read it to skip rollback once the commit has gone through.
    /// </summary>
    public bool IsCommited;
    #endregion

    #region Public Methods
    /// <summary>
    /// Constructor
    /// </summary>
    public DataAccessLayer()
    {
        // A missing "constr" entry makes ConnectionStrings return null and ToString throw, which
        // is rethrown with the DBUtil prefix. sqlCommand is bound to SqlConn here so string-based
        // calls need no further setup.
        try
        {

            conString =ConfigurationManager.ConnectionStrings["constr"].ToString();
            SqlConn.ConnectionString = conString;
            sqlCommand = SqlConn.CreateCommand();
            sqlCommand.Connection = SqlConn;

        }
        catch (Exception ex)
        {
            throw new Exception("DBUtil" + ex.Message.ToString());
        }
    }
    /// <summary>
    /// Open Connection
    /// </summary>
    public void OpenConnection()
    {
        try
        {
            // Only a Closed connection is opened; an already open one is left alone, so nested
            // calls do not fail on a second Open.
            if (SqlConn.State.ToString().Equals("Closed"))
            {
                SqlConn.Open();
            }
        }
        catch (Exception ex)
        {
            throw new Exception("ConnectionOpen:" + ex.Message.ToString());
        }
    }
    /// <summary>
    /// Close Connection
    /// </summary>
    public void CloseConnection()
    {
        try
        {
            // Closes only when Open, so a second call, or a call after a reader has closed the
            // connection, does nothing.
            if (SqlConn.State.ToString().Equals("Open"))
            {
                SqlConn.Close();
            }
        }
        catch (Exception ex)
        {
            throw new Exception("ConnectionClose:" + ex.Message.ToString());
        }

    }


    /// <summary>
    /// Fills database in DataSet. 
    /// </summary>
    public DataSet FillDataSet(string StrSql)
    {
        DataSet ds = new DataSet();
        // The adapter gets the connection string rather than SqlConn, so it opens and closes a
        // connection of its own and leaves the shared one untouched.
        SqlDataAdapter sqlDA = new SqlDataAdapter(StrSql, conString);


        try
        {

            // The first result set goes into a table named temp.
            sqlDA.Fill(ds, "temp");
        }
        catch (Exception ex)
        {
            throw new Exception("fillDataset:" + ex.Message.ToString());
        }
        finally
        {
            ds.Dispose();
            sqlDA.Dispose();
        }
        return ds;
    }
    /// <summary>
    /// Fills database in DataSet. 
    /// </summary>
    public DataTable FillDataTable(string StrSql)
    {
        DataSet ds = new DataSet();
        SqlDataAdapter sqlDA = new SqlDataAdapter(StrSql, conString);
        DataTable dt;
        try
        {

            sqlDA.Fill(ds);
        }
        catch (Exception ex)
        {
            throw new Exception("fillDataset:" + ex.Message.ToString());
        }
        finally
        {
            ds.Dispose();
            sqlDA.Dispose();
        }
        // A statement that returns no result set leaves Tables empty, and this index then throws.
        dt = ds.Tables[0];
        return dt;
    }
    /// <summary>
    /// Fills database in DataSet. 
    /// </summary>
    public DataSet FillDataSet(SqlCommand command)
    {
        // Opening here means the adapter leaves the connection open after Fill, so it is closed
        // explicitly on both the success and failure paths.
        OpenConnection();
        DataSet ds = new DataSet();
        command.Connection = SqlConn;
        SqlDataAdapter sqlDA = new SqlDataAdapter(command);


        try
        {
            sqlDA.Fill(ds);
        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("fillDataset:" + ex.Message.ToString());
        }
        finally
        {
            ds.Dispose();
            sqlDA.Dispose();
        }
        CloseConnection();
        return ds;

    }
    /// <summary>
    /// Executes sql statement returns IDataReader (always forward only)
    /// </summary>
    public SqlDataReader ExecuteReader(string StrSql)
    {
        OpenConnection();
        SqlDataReader sqlDR;
        sqlCommand.CommandText = StrSql;
        sqlCommand.CommandType = CommandType.Text;
        try
        {
            // CommandBehavior.CloseConnection closes SqlConn when the caller closes the reader, so
            // the reader must be closed or disposed; until then the shared connection stays open.
            sqlDR = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
            return sqlDR;
        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("ExecuteReader:" + ex.Message.ToString());
        }
    }


    /// <summary>
    /// Execues sql command returns IDataReader (always forward only)
    /// </summary>
    public SqlDataReader ExecuteReader(SqlCommand command)
    {
        // Same contract as the string overload, for a command built by the caller.
        OpenConnection();
        SqlDataReader sqlDR;
        command.Connection = SqlConn;
        try
        {
            sqlDR = command.ExecuteReader(CommandBehavior.CloseConnection);
            return sqlDR;
        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("ExecuteReader:" + ex.Message.ToString());
        }
    }

    /// <summary>
    /// Executes the sql command return true on success else false
    /// </summary>
    public long ExecuteReaderSP(SqlCommand command)
    {
        OpenConnection();
        long status = 0;
        command.Connection = SqlConn;
        try
        {
            // Closing the reader at once also closes the connection; the method returns 1 whenever
            // it returns, since failures throw instead of returning 0.
            command.ExecuteReader(CommandBehavior.CloseConnection).Close();
            status = 1;
        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("ExecuteReader:" + ex.Message.ToString());
        }

        return status;
    }


    /// <summary>
    /// Executes the sql statement returns no of effected records (without transaction)
    /// </summary>
    [Description("Execute Non query with sql string without transaction, you have to start transaction manually")]
    public int ExecuteNonqueryWithoutTransaction(String StrSql)
    {
        // Neither opens the connection nor starts a transaction: the caller must call
        // OpenConnection, optionally StartTrasaction, and later CommitTransaction or
        // RollbackTransaction. With no transaction started sqlTrans is null and the statement runs
        // on its own.
        sqlCommand.CommandText = StrSql;
        sqlCommand.CommandType = CommandType.Text;
        sqlCommand.Connection = this.SqlConn;
        try
        {
            sqlCommand.Transaction = sqlTrans;
            return sqlCommand.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            throw new Exception("ExecuteNonquery:" + ex.Message.ToString());
        }
    }

    /// <summary>
    /// Executes the sql statement returns no of effected records (with transaction)
    /// </summary>
    public int ExecuteNonquery(String StrSql)
    {
        // Opens, starts a transaction unless one is already running, executes and commits. If the
        // commit itself throws, IsCommited is still false, so the catch rolls back before closing.
        OpenConnection();
        sqlCommand.CommandText = StrSql;
        sqlCommand.CommandType = CommandType.Text;
        sqlCommand.Connection = this.SqlConn;
        Int32 rowAffected;
        try
        {
            StartTrasaction();
            sqlCommand.Transaction = sqlTrans;
            rowAffected = sqlCommand.ExecuteNonQuery();
            CommitTransaction();
        }
        catch (Exception ex)
        {
            if (IsCommited == false)
            {
                RollbackTransaction();
            }
            CloseConnection();
            throw new Exception("ExecuteNonquery:" + ex.Message.ToString());
        }
        CloseConnection();
        return rowAffected;
    }

    /// <summary>
    /// Executes the sql statement returns no of effected records
    /// The ArrayList parameter must be type of SqlParameter[]
    /// </summary>
    public object ExecuteNonquery(string storedProcName, ArrayList paramList)
    {
        OpenConnection();
        sqlCommand.CommandText = storedProcName;
        sqlCommand.CommandType = CommandType.StoredProcedure;
        object outValue;
        // Parameters left from an earlier call are cleared first; each paramList element must be a
        // SqlParameter or the foreach cast throws InvalidCastException.
        sqlCommand.Parameters.Clear();
        foreach (System.Data.SqlClient.SqlParameter sqlParam in paramList)
        {
            sqlCommand.Parameters.Add(sqlParam);
        }

        sqlCommand.Connection = this.SqlConn;
        try
        {
            StartTrasaction();
            sqlCommand.Transaction = sqlTrans;
            // The rows-affected int is returned boxed as object; a procedure running with SET
            // NOCOUNT ON reports -1.
            outValue = sqlCommand.ExecuteNonQuery();
            CommitTransaction();
        }
        catch (Exception ex)
        {
            if (IsCommited == false)
            {
                RollbackTransaction();
            }

            CloseConnection();
            throw new Exception("ExecuteNonquery:" + ex.Message.ToString());
        }
        CloseConnection();
        return outValue;
    }

    /// <summary>
    /// Executes the sql statement returns no of effected records
    /// </summary>
    public object ExecuteNonquery(SqlCommand command)
    {
        // Same open, transaction, commit and close sequence as the string overload, applied to the
        // caller's command; the result is the boxed rows-affected int.
        OpenConnection();
        command.Connection = this.SqlConn;
        object effectedRows;
        try
        {

            StartTrasaction();
            command.Transaction = sqlTrans;
            effectedRows = command.ExecuteNonQuery();
            CommitTransaction();

        }
        catch (Exception ex)
        {
            if (IsCommited == false)
            {
                RollbackTransaction();
            }

            CloseConnection();
            throw new Exception("ExecuteNonquery:" + ex.Message.ToString());
        }
        CloseConnection();
        return effectedRows;
    }
    /// <summary>
    /// Returns an object value, Checking for DBNull against Source Type of SteeredProcedure(SQLServer)
    /// and Target Type of C# NET.
    /// </summary>
    /// <param name="ColumnValue">Actual Value to be check for DB Null</param>
    /// <param name="dataType">Object Type of C# NET.</param>
    public object GetColumnValue(object ColumnValue, string dataType)
    {
        // Only "System.Int64" is handled: a real value is converted to long and null or DBNull
        // gives 0; any other type name returns null.
        switch (dataType)
        {
            case "System.Int64":
                if (ColumnValue != null && ColumnValue != DBNull.Value)
                    return Convert.ToInt64(ColumnValue);
                else
                    return 0;
            default:
                return null;
        }
    }


    /// <summary>
    /// Executes the sql string return value only for the first row 
    /// first colummn and igonres remaining
    /// </summary>
    public object ExecuteScalar(String StrSql)
    {

        // Runs on the shared sqlCommand with no transaction set; the result is the first column of
        // the first row, or null when the query yields no rows.
        OpenConnection();
        sqlCommand.CommandText = StrSql;
        sqlCommand.CommandType = CommandType.Text;

        object executeScalar;
        try
        {
            executeScalar = sqlCommand.ExecuteScalar();

        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("Executescalar:" + ex.Message.ToString());
        }
        CloseConnection();
        return executeScalar;
    }

    /// <summary>
    /// Execues the sql command retrun value only for the first forst
    /// first column and ignores remaining
    /// </summary>
    public object ExecuteScalar(SqlCommand command)
    {
        OpenConnection();
        command.Connection = this.SqlConn;
        object executeScalar;
        try
        {
            executeScalar = command.ExecuteScalar();

        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("Executescalar:" + ex.Message.ToString());
        }
        CloseConnection();
        return executeScalar;
    }

    /// <summary>
    /// Starts the Transaction
    /// </summary>
    public void StartTrasaction()
    {
        // BeginTransaction needs an open connection, so the caller opens it first; a call while a
        // transaction is running does nothing.
        if (IsStarted == false)
        {
            sqlTrans = SqlConn.BeginTransaction();
            IsStarted = true;
            IsCommited = false;
        }
    }

    /// <summary>
    /// Commits the trasaction
    /// </summary>
    public void CommitTransaction()
    {
        try
        {
            // With no active transaction this is a no-op and IsCommited keeps its value.
            if (sqlTrans != null)
            {
                sqlTrans.Commit();
                IsCommited = true;
                sqlTrans = null;
                IsStarted = false;
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Commit:" + ex.Message.ToString());
        }
    }

    /// <summary>
    /// Rolls back the transaction
    /// </summary>
    public void RollbackTransaction()
    {

        try
        {
            // Clears the transaction and IsStarted so the next StartTrasaction begins a new one;
            // IsCommited is left unchanged.
            if (sqlTrans != null)
            {
                sqlTrans.Rollback();
                sqlTrans = null;
                IsStarted = false;
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Rollback" + ex.Message.ToString());
        }
    }

    /// <summary>
    /// Generate the Max ID of the Key
    /// </summary>
    public long GenerateMaxId(String TableName, String ColumnName)
    {
        OpenConnection();
        // Next key is one past the current maximum, or 1 for an empty table: a maximum of 41 gives
        // 42, and no rows gives ISNULL(NULL+1,1) = 1. ColumnName and TableName go into the text as
        // given.
        sqlCommand.CommandText = "Select Isnull(Max(" + ColumnName + ")+1,1) from " + TableName;
        sqlCommand.CommandType = CommandType.Text;

        long executeScalar;
        try
        {
            executeScalar = Convert.ToInt64(sqlCommand.ExecuteScalar());

        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("Executescalar:" + ex.Message.ToString());
        }
        CloseConnection();
        return executeScalar;
    }


    /// <summary>
    /// Generate the Max ID of the Key with Where Conditions
    /// </summary>

    public long GenerateMaxId(String TableName, String ColumnName, String WhereCondition)
    {
        OpenConnection();
        // WhereCondition is appended after a single space, so it must carry its own WHERE keyword,
        // such as "where fkCityId=3".
        sqlCommand.CommandText = "Select Isnull(Max(" + ColumnName + ")+1,1) from " + TableName + " " + WhereCondition;
        sqlCommand.CommandType = CommandType.Text;

        long executeScalar;
        try
        {
            executeScalar = Convert.ToInt64(sqlCommand.ExecuteScalar());

        }
        catch (Exception ex)
        {
            CloseConnection();
            throw new Exception("Executescalar:" + ex.Message.ToString());
        }
        CloseConnection();
        return executeScalar;
    }
    #endregion
}
