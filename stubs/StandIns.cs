// Starts the stand-ins of this folder on the ports that src/App.config names: SQL Server (SqlServerStandIn)
// with a fresh database made from src/CarRental.sql, and the SMTP mail server (SmtpStandIn).
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Net.Configuration;
using System.Threading;

public static class StandIns
{
    /// <summary>Starts both; the mail that the SMTP stand-in receives lands in mailFolder.</summary>
    public static void Start(string mailFolder)
    {
        string server = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["constr"].ConnectionString).DataSource;
        new SqlServerStandIn(Path.GetTempFileName(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CarRental.sql"))
            .Start(int.Parse(server.Split(',')[1]));
        new SmtpStandIn(mailFolder).Start(((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Port);
    }

    static void Main(string[] args)
    {
        string mailFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "mail");
        Start(mailFolder);
        Console.WriteLine("SQL Server and SMTP stand-ins listening; mail lands in " + mailFolder + "; Ctrl+C stops them.");
        Thread.Sleep(Timeout.Infinite);
    }
}
