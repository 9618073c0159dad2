// Starts the stand-ins of this folder on the ports that src/App.config names: SQL Server (SqlServerStandIn)
// with a fresh database made from src/CarRental.sql.
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Threading;

public static class StandIns
{
    public static void Start()
    {
        string server = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["constr"].ConnectionString).DataSource;
        new SqlServerStandIn(Path.GetTempFileName(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CarRental.sql"))
            .Start(int.Parse(server.Split(',')[1]));
    }

    static void Main(string[] args)
    {
        Start();
        Console.WriteLine("SQL Server stand-in listening; Ctrl+C stops it.");
        Thread.Sleep(Timeout.Infinite);
    }
}
