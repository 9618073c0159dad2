// Starts the stand-ins of this folder on the ports that src/App.config names: SQL Server (SqlServerStandIn)
// with a fresh database made from src/CarRental.sql, and the SMTP mail server (SmtpStandIn).
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Configuration;
using System.Net.Sockets;
using System.Threading;

public static class StandIns
{
    /// <summary>Starts both; the mail that the SMTP stand-in receives lands in mailFolder.</summary>
    public static void Start(string mailFolder)
    {
        string server = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["constr"].ConnectionString).DataSource;
        Listen(int.Parse(server.Split(',')[1]),
               new SqlServerStandIn(Path.GetTempFileName(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CarRental.sql")).Serve);
        Listen(((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Port, new SmtpStandIn(mailFolder).Serve);
    }

    /// <summary>Serves each client that connects to port on 127.0.0.1 on a thread of its own.</summary>
    static void Listen(int port, Action<TcpClient> serve)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    static void Main(string[] args)
    {
        string mailFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "mail");
        Start(mailFolder);
        Console.WriteLine("SQL Server and SMTP stand-ins listening; mail lands in " + mailFolder + "; Ctrl+C stops them.");
        Thread.Sleep(Timeout.Infinite);
    }
}
