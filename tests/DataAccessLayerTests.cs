/*
 * Drives DataAccessLayer directly with SQL text and SqlCommands: DataSets and DataTables,
 * forward-only readers, sp_executesql calls, scalars and affected-row counts, hand-run
 * transactions, next-key generation and GetColumnValue. Command builds a command with one
 * parameter and no connection, so DataAccessLayer has to attach its own. ConnectionOf reads the
 * private SqlConn field to check that a failed call leaves the connection closed. The transaction
 * tests keep the order OpenConnection, StartTrasaction, ExecuteNonqueryWithoutTransaction, then
 * commit or rollback, and check the outcome with a count.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Xunit;

public class DataAccessLayerTests : StandInTest
{
    readonly DataAccessLayer da = new DataAccessLayer();

    static SqlCommand Command(string sql, string name, object value)
    {
        var cmd = new SqlCommand(sql);
        cmd.Parameters.AddWithValue(name, value);
        return cmd;
    }

    /// <summary>The connection that da opens and closes.</summary>
    static SqlConnection ConnectionOf(DataAccessLayer da)
    {
        // If the field is ever renamed, GetField returns null and GetValue then throws
        // NullReferenceException.
        return (SqlConnection)typeof(DataAccessLayer).GetField("SqlConn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(da);
    }

    [Fact]
    public void QueryIntoDataSetOrDataTable()
    {
        // FillDataSet names its one table "temp".
        Assert.Equal(2, da.FillDataSet("select * from tblState").Tables["temp"].Rows.Count);
        Assert.Equal("Margao", da.FillDataTable("select CityName from tblCity where pkCityId = 2").Rows[0][0]);
        Assert.Equal("Kerala", da.FillDataSet(Command("select StateName from tblState where pkStateId = @id", "@id", 2)).Tables[0].Rows[0][0]);
    }

    [Fact]
    public void ForwardOnlyReaders()
    {
        int rows = 0;
        using (var reader = da.ExecuteReader("select * from tblCarType"))
            while (reader.Read()) rows++;
        using (var reader = da.ExecuteReader(Command("select ModelName from tblCarModel where pkModelId = @id", "@id", 1)))
        {
            Assert.True(reader.Read());
            Assert.Equal("Innova", reader["ModelName"]);
            Assert.False(reader.Read());
        }
        // The count is checked only after both readers are disposed.
        Assert.Equal(2, rows);
    }

    [Fact]
    public void StoredProcedureCalls()
    {
        // Each pass updates a different column of customer 2 through the same parameterized
        // statement and reads the new value back.
        foreach (var set in new[] { new[] { "MobileNo", "+91 9811111111" }, new[] { "EmailId", "ravi.k@mail.example" } })
        {
            // @stmt holds the statement and @params declares the parameters that follow it, in the
            // order sp_executesql expects.
            Assert.Equal(1, da.ExecuteNonquery("sp_executesql", new ArrayList {
                new SqlParameter("@stmt", "update tblCustomer set " + set[0] + " = @value where pkCustomerId = @id"),
                new SqlParameter("@params", "@value nvarchar(50), @id int"), new SqlParameter("@value", set[1]), new SqlParameter("@id", 2) }));
            Assert.Equal(set[1], da.ExecuteScalar("select " + set[0] + " from tblCustomer where pkCustomerId = 2"));
        }
        var cmd = new SqlCommand("sp_executesql") { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.AddWithValue("@stmt", "select MobileNo from tblCustomer");
        Assert.Equal(1, da.ExecuteReaderSP(cmd));
        Assert.Equal(2, da.ExecuteScalar("select count(*) from tblState"));
    }

    [Fact]
    public void UnknownProcedureFailsAndRollsBackWhatItBegan()
    {
        da.OpenConnection();
        da.StartTrasaction();
        da.ExecuteNonqueryWithoutTransaction("insert into tblCustomer(FName) values('Unknown procedure')");
        // The call to an unknown procedure fails after an insert made inside the open transaction;
        // the asserts below expect the connection to be closed and the insert rolled back.
        var e = Assert.ThrowsAny<Exception>(() => da.ExecuteNonquery("nosuch", new ArrayList()));
        Assert.Contains("Could not find stored procedure 'nosuch'.", e.Message);
        Assert.Equal(ConnectionState.Closed, ConnectionOf(da).State);
        Assert.Equal(0, da.ExecuteScalar("select count(*) from tblCustomer where FName = 'Unknown procedure'"));
    }

    [Fact]
    public void CountsAndSingleValues()
    {
        // With no where clause every car type row is updated, so 2.
        Assert.Equal(2, da.ExecuteNonquery("update tblCarType set IsDeleted = 0"));
        Assert.Equal(1, da.ExecuteNonquery(Command("update tblCarModel set ModelName = 'City' where pkModelId = @id", "@id", 2)));
        Assert.Equal(2, da.ExecuteScalar("select count(*) from tblState"));
        Assert.Equal("Goa", da.ExecuteScalar(Command("select StateName from tblState where pkStateId = @id", "@id", 1)));
        // An unknown column makes ExecuteScalar throw, and the next line expects the connection to
        // be closed afterwards.
        Assert.ThrowsAny<Exception>(() => da.ExecuteScalar("select NoSuchColumn from tblState"));
        Assert.Equal(ConnectionState.Closed, ConnectionOf(da).State);
    }

    [Fact]
    public void TransactionCommittedThenAnotherRolledBack()
    {
        da.OpenConnection();
        da.StartTrasaction();
        da.ExecuteNonqueryWithoutTransaction("insert into tblCustomer(FName) values('Committed')");
        da.CommitTransaction();
        da.StartTrasaction();
        da.ExecuteNonqueryWithoutTransaction("insert into tblCustomer(FName) values('Rolled back')");
        da.RollbackTransaction();
        da.CloseConnection();
        // Only the committed row remains, so the count is 1.
        Assert.Equal(1, da.ExecuteScalar("select count(*) from tblCustomer where FName in ('Committed', 'Rolled back')"));
    }

    [Fact]
    public void NextKeyOfATable()
    {
        // The next key is the largest key plus one: states reach 2, so 3; the cities of state 1
        // reach 2, so 3; state 2 has no cities, so 1.
        Assert.Equal(3, da.GenerateMaxId("tblState", "pkStateId"));
        Assert.Equal(3, da.GenerateMaxId("tblCity", "pkCityId", "where fkStateId = 1"));
        Assert.Equal(1, da.GenerateMaxId("tblCity", "pkCityId", "where fkStateId = 2"));
    }

    [Fact]
    public void GetColumnValueConvertsInt64AndLeavesOtherTypes()
    {
        // "42" with System.Int64 gives the long 42L; DBNull gives the int 0, since a long 0 would
        // not equal it; any other type name gives null.
        Assert.Equal(42L, da.GetColumnValue("42", "System.Int64"));
        Assert.Equal(0, da.GetColumnValue(DBNull.Value, "System.Int64"));
        Assert.Null(da.GetColumnValue(42, "System.String"));
    }
}
