// Stand-in for the SMTP mail server, which can't be had here: plain SMTP on 127.0.0.1 (no AUTH, no TLS),
// storing each message it receives, as received, as one file in a folder.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Replies 250 to MAIL, RCPT and DATA in any order and checks no address, where an SMTP server per
/// RFC 5321 answers 503 to DATA sent before MAIL and RCPT.
/// </summary>
public class SmtpStandIn
{
    readonly string folder;

    public SmtpStandIn(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(folder);
    }

    public void Serve(TcpClient client)
    {
        using (client)
        {
            var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 localhost SMTP stand-in");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string verb = line.Split(' ')[0].ToUpperInvariant();
                if (verb == "QUIT")
                {
                    writer.WriteLine("221 Bye");
                    return;
                }
                if (verb == "DATA")
                {
                    writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                    var message = new StringBuilder();
                    while ((line = reader.ReadLine()) != null && line != ".")
                        message.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                    File.WriteAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid() + ".eml"), message.ToString());
                }
                writer.WriteLine(verb == "EHLO" || verb == "HELO" ? "250 localhost" :
                                 verb == "MAIL" || verb == "RCPT" || verb == "RSET" || verb == "NOOP" || verb == "DATA" ? "250 OK" :
                                 "500 Command not recognized");
            }
        }
    }
}
